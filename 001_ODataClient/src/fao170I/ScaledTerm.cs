/*
 * Keeps an integer Scale, starting at 1, beside the inherited nCs state; each combine method
 * compares scales to choose between calling base w and multiplying Scale by base y's result.
 */
namespace fao170I {
  internal sealed class ScaledTerm:nCs {
    // Field
    internal int Scale = 1;
    // Constructor
    internal ScaledTerm() {
    }
    internal ScaledTerm(int value) : base(value) {
    }
    // Methods
    internal void CombineWith(ScaledTerm other) {
      // Equal scales call w; different scales multiply, e.g. Scale 2 with y returning 3 gives 6.
      bool differs = (!(Scale == other.Scale));
      if (differs  == false) {
        base.w(other);
      }
      else {
        Scale = (Scale * base.y(other));
      }
    }
    internal void CombineWithBase(nCs other) {
      // A plain nCs has no Scale, so only Scale 1 calls w.
      bool differs = (!(Scale == 1));
      if (differs  == false) {
        base.w(other);
      }
      else {
        Scale = (Scale * base.y(other));
      }
    }
    internal void CombineInverse(ScaledTerm other) {
      // Branches are swapped from CombineWith: equal scales multiply.
      bool differs = (!(Scale == other.Scale));
      if (differs  == false) {
        Scale = (Scale * base.y(other));
      }
      else {
        base.w(other);
      }
    }
    public override string ToString() {
      // Formatting goes to nat, which gets both this term and Scale.
      nat formatter = new nat(this, Scale);
      string text = formatter.ToString();
      return text;
    }
  }
}
