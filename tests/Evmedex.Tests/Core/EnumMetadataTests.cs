/*
 * Tests enum metadata helpers: EnumInfo's per-type info and its flag descriptions, EnumObjects
 * titles and list items, and ListItem captions, all drawn from Description attributes.
 */
using System.ComponentModel;
using Evmedex.Collections;
using Evmedex.Utils;

namespace Evmedex.Tests.Core;

public class EnumMetadataTests
{
    /// <summary>
    /// ReadWrite equals Read | Write, so a combined value can be described by that member or by its
    /// parts, and the tests show which helper does which.
    /// </summary>
    [Flags]
    public enum Access
    {
        None = 0,
        [Description("read")] Read = 1,
        [Description("write")] Write = 2,
        [Description("read-write")] ReadWrite = 3,
        Delete = 4,
    }

    public enum Plain { [Description("first")] One = 1, Two = 2 }

    [Fact]
    public void EnumInfo_DescribesMembersAndFlagCombinations()
    {
        var info = EnumInfo.Load<Access>();

        // Both overloads return the same instance, so the info is cached per enum type.
        Assert.Same(info, EnumInfo.Load(typeof(Access)));
        Assert.True(info.Flags);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, info.Select(m => m.Id));
        Assert.Equal("read-write", EnumInfo.GetDescription(Access.ReadWrite));
        // 5 is Delete | Read. 7 is Delete | ReadWrite: it is described with the combined member,
        // not as read and write, and Delete has no Description, so its name is used.
        Assert.Equal("Delete,read", info.GetDescription(5));
        Assert.Equal("Delete,read-write", info.GetDescription(7));
    }

    [Fact]
    public void EnumInfo_UnknownValuesOfPlainEnumsHaveNoDescription()
    {
        var info = EnumInfo.Load<Plain>();

        Assert.Equal("first", info.GetDescription(1));
        // 3 is not a member of the non-flags Plain, so it has no description. int is not an enum,
        // so Load throws.
        Assert.Null(info.GetDescription(3));
        Assert.Throws<ArgumentException>(() => EnumInfo.Load<int>());
    }

    [Fact]
    public void EnumObjects_TitlesMembersAndJoinsFlags()
    {
        Assert.Equal("read", EnumObjects.GetTitle(Access.Read));
        Assert.Equal("Delete", EnumObjects.GetTitle(Access.Delete));
        // Unlike GetDescription(7) above, GetTitle lists every member whose bits are all set in 7,
        // in declared order, including Read, Write and ReadWrite.
        Assert.Equal("read,write,read-write,Delete", EnumObjects.GetTitle((Access)7));
        // The given function supplies the title for 9, which is not a member.
        Assert.Equal("?", EnumObjects.GetTitle((Plain)9, v => "?"));
        Assert.Equal(new[] { "first", "Two" }, EnumObjects.GetListItems<Plain>().Select(i => i.ToString()));
    }

    [Fact]
    public void ListItems_KeepOnlyDescribedMembers()
    {
        // Only members with a Description appear, so None and Delete are dropped.
        Assert.Equal(new[] { (1, "read"), (2, "write"), (3, "read-write") },
            typeof(Access).GetListItems().Select(i => (i.Key, i.Caption)));
        Assert.Null(ListItemExtension.GetCaption(Access.Delete));
        // Read | Write equals 3, so ReadWrite matches too. The captions are joined with '|'.
        Assert.Equal("read|write|read-write", ListItemExtension.GetFlagCaption(Access.Write | Access.Read));
    }
}
