/*
 * Range that contains every int; the base bounds are unused.
 */
namespace MiteRa.CommonTools.RangedNumbers
{

    public class AllNumberRange : NumberRange {
        public AllNumberRange() : base(0, 0) { }

        public override bool Contains(int value) {
            return true;
        }
    }
}
