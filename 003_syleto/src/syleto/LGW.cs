/*
 * Parses a reference to a variable written as "@@name", "@name" or either form with a "scope.name"
 * part, followed by an optional LIMIT clause. The constructor reads the variable token from the QS
 * token source, then hands the same source to ParseLimit. The result is exposed through a()
 * (scope) and x() (name). IP clones the object through the private constructor and IL, which
 * copies all four fields.
 */
using System;

namespace syleto
{
    internal sealed class LGW : Gv
    {
        /// <summary>
        /// Uppercased part before the dot. It stays null when the name has no scope part.
        /// </summary>
        private string scope;
        private string variableName;
        /// <summary>
        /// Both values stay 0 when no LIMIT clause follows the variable token.
        /// </summary>
        private int offset;
        private int limit;

        /// <summary>
        /// Only the first token taken from c is treated as the variable. The LIMIT clause, if any,
        /// is read from the tokens that come after it.
        /// </summary>
        public LGW(QS c, Xu e)
            : base(e)
        {
            offset = 0;
            limit = 0;
            var str = c.y().Y;
            // The length checks keep a bare "@@" or "@" out of these branches. For example, if
            // dmr.W returns ["session", "mode"], scope becomes "SESSION" and variableName becomes
            // "mode". Any other element count keeps only the first element.
            if (str.StartsWith("@@") && (str.Length > 2))
            {
                str = dmr.p(str, 2);
                var strArray = dmr.W(str, ".");
                if (strArray.Length == 2)
                {
                    scope = strArray[0].ToUpper();
                    variableName = strArray[1];
                }
                else
                {
                    variableName = strArray[0];
                }
            }
            else
                if (str.StartsWith("@") && (str.Length > 1))
                {
                    // A single "@" prefix follows the same split. If dmr.W returns no elements,
                    // the whole stripped string is used as the name.
                    str = dmr.p(str, 1);
                    var strArray2 = dmr.W(str, ".");
                    if (strArray2.Length == 2)
                    {
                        scope = strArray2[0].ToUpper();
                        variableName = strArray2[1];
                    }
                    else
                        if (strArray2.Length > 0)
                    {
                        variableName = strArray2[0];
                    }
                    else
                    {
                        variableName = str;
                    }
                }
            try
            {
                // int.Parse inside ParseLimit throws on a non-numeric count. That exception is
                // caught here, together with any other exception it raises.
                ParseLimit(c);
            }
            catch (Exception)
            {
                ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.");
            }
            // A token with neither prefix leaves variableName null, which leads to this branch.
            if (variableName == null)
            {
                ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.");
            }
        }

        private LGW()
            : base(null)
        {
        }

        public string a()
        {
            var c = scope;
            return c;
        }

        public string x()
        {
            var c = variableName;
            return c;
        }

        public override object IP()
        {
            // Uses the parameterless constructor so that no tokens are read. IL then fills in
            // every field.
            var c = new LGW();
            c.IL(this);
            LGW objA = c;
            return objA;
        }

        protected override void IL(Gv c)
        {
            base.IL(c);
            var h = (LGW)c;
            scope = h.scope;
            variableName = h.variableName;
            offset = h.offset;
            limit = h.limit;
        }

        /// <summary>
        /// The three accepted forms are traced here. "LIMIT 5 , 10" gives offset 5 and limit 10.
        /// "LIMIT 10 OFFSET 5" gives offset 5 and limit 10. "LIMIT 10" gives offset 0 and limit 10.
        /// In the last form, the token after the number has still been taken from c.
        /// </summary>
        private void ParseLimit(QS c)
        {
            QQ qq = c.g();
            if (qq.Equals("LIMIT"))
            {
                qq = c.y();
                int d = int.Parse(qq.Y);
                qq = c.y();
                if (qq.Equals(","))
                {
                    qq = c.y();
                    offset = d;
                    limit = int.Parse(qq.Y);
                }
                else
                    if (qq.Equals("OFFSET"))
                {
                    qq = c.y();
                    offset = int.Parse(qq.Y);
                    limit = d;
                }
                else
                {
                    offset = 0;
                    limit = d;
                }
            }
        }

        /// <summary>
        /// The override is empty, so calling Ae on this type does nothing.
        /// </summary>
        public override void Ae(fT c)
        {
        }
    }
}
