namespace syleto {

    /// <summary>
    /// The logical operators that join two conditions.
    /// </summary>
    internal enum Hp {
        And,
        Or
    }
}
