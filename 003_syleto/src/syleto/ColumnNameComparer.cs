/*
 * Orders and keys duL items by the string that FX returns for "ColumnName", using a comparer
 * derived from EH and built on an empty duL array. A second sealed class sets the static members
 * I, t and B, which it does not declare itself, to 0, 1 and 2 when the class is first used.
 */
using System;

namespace syleto
{
    internal class ColumnNameComparer : EH<duL>
    {
        public ColumnNameComparer() : base(new duL[0])
        {
        }
        public override int wk(duL left, duL right)
        {
            string[] keys;
            int comparison, index;
            string leftValue, rightValue;
            int result;
            // A null on either side makes the pair compare as equal (result 0) instead of
            // throwing.
            bool same = left == null || right == null;
            if (!same)
            {
                string[] keyNames = new string[] { "ColumnName" };
                keys = keyNames;
                comparison = 0;
                try
                {
                    index = 0;
                    // Stops at the first key whose values differ. With the single key this is one
                    // string comparison, so "Age" against "Name" gives a negative result.
                    while (index < keys.Length)
                    {
                        leftValue = left.FX(keys[index]);
                        rightValue = right.FX(keys[index]);
                        comparison = leftValue.CompareTo(rightValue);
                        same = comparison == 0;
                        if (!same) break;
                        index++;
                    }
                }
                catch (LC)
                {
                }
                // If FX throws LC, comparison keeps its last value, which is 0 when the first
                // lookup fails, so the items count as equal.
                result = comparison;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        protected internal override string LA(duL item)
        {
            string name;
            try
            {
                name = item.FX("ColumnName");
            }
            catch (LC)
            {
                // An item whose name lookup throws LC is keyed by the empty string.
                name = "";
            }
            return name;
        }
    }

    internal sealed class ColumnKindValues : iNO
    {
        static ColumnKindValues()
        {
            I = 0;
            t = 1;
            B = 2;
        }
    }
}
