using System.Windows.Forms;

namespace syleto
{
    /// <summary>
    /// Transforms culture-specific permutations to the invariant culture.
    /// </summary>
    internal sealed class InvariantCultureRule : Nd
    {
        protected override QG rq(QG resultPermutation)
        {
            QG a;

            // replace a specific culture with the invariant culture.
            if (resultPermutation.C() != null || resultPermutation.b() != null)
            {
                a = new QG(null, null, resultPermutation.H(), resultPermutation.l(), resultPermutation.p(), resultPermutation.d(), resultPermutation.T(), resultPermutation.W());
            }
            else
            {
                a = base.rq(resultPermutation);
            }

            return a;
        }
    }
}
