using System;

using syleto;

namespace MySQL.Data.Client
{
    /// <summary>
    /// Replaces each selected column with a declaration typed from the matching expected field, so
    /// the result has the expected types.
    /// </summary>
    internal sealed class Target : fT
    {
        private readonly LmZ[] fields;

        public Target(LmZ[] f) { fields = f; }

        private LmZ FindField(String columnName)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                LmZ field = fields[i];
                if (ib.dk(columnName, field.K()))
                {
                    return field;
                }
            }
            return null;
        }

        public void Lw(GO scn)
        {
            String columnName = scn.V();
            LmZ tempField = FindField(columnName);

            if (null == tempField)
                tempField = new LmZ(null, columnName, 33, 1024, 15, 0, 0);

            int type = tempField.y();
            int charMaxLen = tempField.H();
            // Flag bits 32 and 128 of the field select the signed and binary variants of the type.
            bool signed = ((tempField.Q() & 32) > 0);
            bool binary = ((tempField.Q() & 128) > 0);
            int jdbcType = LGu.b(type, charMaxLen, signed, binary);
            String typeName = LGu.l(type, charMaxLen, signed, binary);

            // Replace the column in the result set
            Hk replacement = new Hk(new CA(-1,
                "", "", "", "", columnName, jdbcType,
                charMaxLen, charMaxLen, 0, typeName,
                false, false, false, true, true, false, false, null, null, null));

            // The flags and the name are set on the replacement after it is installed, and the
            // name is copied from the column.
            scn.i(replacement);
            replacement.P = false;
            replacement.M = false;
            replacement.k = scn.V();
        }

        public void Lw(QG scn) { }
        public void Lw(Gv scn) { }
        public void Lw(HL expression) { }
    }
}
