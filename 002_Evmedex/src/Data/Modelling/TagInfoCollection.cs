/*
 * Keeps the regex tag rules in a list for enumeration in registration order, and in a dictionary
 * for lookup by name without regard to case. Count comes from the dictionary, and enumeration from
 * the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evmedex.Data.Modelling
{
    internal sealed class TagInfoCollection : IReadOnlyCollection<ITagInfo>
    {
        private readonly IList<ITagInfo> _List;
        private readonly IDictionary<string, ITagInfo> _TagInfos;

        public TagInfoCollection()
        {
            _List = new List<ITagInfo>();
            _TagInfos = new Dictionary<string, ITagInfo>(System.StringComparer.OrdinalIgnoreCase);
        }

        public int Count => _TagInfos.Count;

        public void Add(ITagInfo tagInfo)
        {
            _List.Add(tagInfo);
            // A name already present, in any case, makes Dictionary.Add throw ArgumentException.
            _TagInfos.Add(tagInfo.Name, tagInfo);
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException.
        /// </summary>
        public ITagInfo this[string name] => _TagInfos[name];

        public IEnumerator<ITagInfo> GetEnumerator()
        {
            return _List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _List.GetEnumerator();
        }
    }
}
