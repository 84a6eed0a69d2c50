namespace syleto
{
    using System.Collections.Generic;

    /// <summary>
    /// Readers of statement parts from a token stream.
    /// </summary>
    internal sealed class SQ
    {
        /// <summary>
        /// A statement part must follow: at the end of input this is a syntax error.
        /// </summary>
        public static void E(Gv statement, QS tokens)
        {
            if (tokens.i())
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.");
            }
        }

        /// <summary>
        /// Reads a dotted name and returns catalog, schema and name, filled from the right:
        /// "db.t" gives null, db, t. An empty stream gives no parts.
        /// </summary>
        public static string[] K(QS tokens)
        {
            if (tokens.i())
            {
                return new string[0];
            }
            List<string> parts = new List<string>();
            parts.Add(tokens.y().Y);
            while (tokens.V().Equals("."))
            {
                tokens.y();
                parts.Add(tokens.y().Y);
            }
            string[] result = new string[3];
            for (int index = 0; index < 3 && index < parts.Count; index++)
            {
                result[2 - index] = parts[parts.Count - 1 - index];
            }
            return result;
        }

        /// <summary>
        /// Reads the rest of the statement as one expression: a function call (Hm), else an item
        /// whose column is the expression's text.
        /// </summary>
        public static object W(QS tokens, Gv statement)
        {
            E(statement, tokens);
            List<QQ> list = new List<QQ>();
            while (!tokens.i())
            {
                list.Add(tokens.y());
            }
            string text = tokens.K().Substring(list[0].Start, list[list.Count - 1].End - list[0].Start);
            if (list.Count >= 3 && list[0].a == SW.Word && list[1].Y == "(" && list[list.Count - 1].Y == ")")
            {
                return new Hm(list[0].Y, text);
            }
            return new GO(null, text, text);
        }

        /// <summary>
        /// Reads "WHERE column = value" or "WHERE column LIKE pattern" into a condition.
        /// </summary>
        public static HL b(QS tokens, Gv statement)
        {
            tokens.E("WHERE");
            E(statement, tokens);
            string column = tokens.y().Y;
            E(statement, tokens);
            QQ op = tokens.y();
            int kind;
            if (op.Equals("="))
            {
                kind = Gd.EQU;
            }
            else if (op.Equals("LIKE"))
            {
                kind = Gd.LIKE;
            }
            else
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.");
            }
            E(statement, tokens);
            string value = tokens.y().Y;
            return new Hy(new HH(column), kind, new Sf(SE.NSTRING, value));
        }
    }
}
