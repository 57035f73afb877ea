/*
 * Names how one date range relates to another; each nonzero relation has a mirror with the negated
 * value, e.g. Earlier 6 and Later -6, around Coincidence 0.
 */
namespace Evmedex;

/// <summary>
/// 日期范围关系
/// </summary>
public enum DateTimeRangeRelation
{
    Earlier = 0b110,
    NearForLeft = 0b101,
    OverlayOnLeft = 0b100,
    AdjoinOnRightAndLeftOuterOver = 0b011,
    BothOuterOver = 0b001,
    AdjoinOnLeftAndInnerRight = 0b010,
    Coincidence = 0b000,
    AdjoinOnRightAndInnerLeft = -0b010,
    AdjoinOnLeftAndRightOuterOver = -0b011,
    BothInner = -0b001,
    OverlayOnRight = -0b100,
    NearForRight = -0b101,
    Later = -0b110
}
