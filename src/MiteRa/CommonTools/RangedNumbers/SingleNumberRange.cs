/*
 * Range that matches exactly one int; Contains does not use the base bounds.
 */
namespace MiteRa.CommonTools.RangedNumbers
{
    public class SingleNumberRange : NumberRange {
        private int value;
        public SingleNumberRange(int value) : base(0, 0) {
            this.value = value;
        }

        public override bool Contains(int value) {
            return value == this.value;
        }
    }
}
