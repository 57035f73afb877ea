/*
 * Names relations between two date-time ranges; mirrored cases carry opposite signs, and
 * Coincidence is zero.
 */
namespace Evmedex;

public enum DateTimeRangeRelation
{
	Earlier = 6,
	OverlayOnLeft = 4,
	NearForLeft = 5,
	AdjoinOnRightAndLeftOuterOver = 3,
	AdjoinOnLeftAndInnerRight = 2,
	BothOuterOver = 1,
	Coincidence = 0,
	BothInner = -1,
	AdjoinOnLeftAndRightOuterOver = -3,
	AdjoinOnRightAndInnerLeft = -2,
	NearForRight = -5,
	OverlayOnRight = -4,
	Later = -6,
}
