/*
 * Holds a table of built-in database data types and serves it in two ways. Each static array has
 * fifteen fields: name at 0, system type id at 1, user type id at 2, schema id at 3, max length at
 * 5, precision at 6, scale at 7, and collation or null at 8. Fields 9 to 14 hold is_nullable,
 * is_user_defined, is_assembly_type, default_object_id, rule_object_id and is_table_type. Pr turns
 * the arrays listed in builtInTypes into one row each and caches them until PL clears them. The
 * static m maps a CA's O() code to one of these arrays for LJE's column rows.
 */
using System.Linq;

namespace syleto
{
	internal sealed class LJf:LJd
	{
		/// <summary>
		/// These are shared instances: m returns them without copying, so a change to one element
		/// shows up in every later row built from that array. Field 8 holds a collation only for
		/// the character types.
		/// </summary>
		public static object[] W = new object[]
		{
			"image",
			34,
			34,
			1,
			null,
			16,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, U = new object[]
		{
			"text",
			35,
			35,
			1,
			null,
			16,
			0,
			0,
			"SQL_Latin1_General_CP1_CI_AS",
			1,
			0,
			0,
			0,
			0,
			0
		}, Q = new object[]
		{
			"uniqueidentifier",
			36,
			36,
			1,
			null,
			16,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, J = new object[]
		{
			"date",
			40,
			40,
			1,
			null,
			3,
			10,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, k = new object[]
		{
			"time",
			41,
			41,
			1,
			null,
			5,
			16,
			7,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, a = new object[]
		{
			"datetime2",
			42,
			42,
			1,
			null,
			8,
			27,
			7,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, p = new object[]
		{
			"datetimeoffset",
			43,
			43,
			1,
			null,
			10,
			34,
			7,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, V = new object[]
		{
			"tinyint",
			48,
			48,
			1,
			null,
			1,
			3,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, i = new object[]
		{
			"smallint",
			52,
			52,
			1,
			null,
			2,
			5,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, F = new object[]
		{
			"int",
			56,
			56,
			1,
			null,
			4,
			10,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, d = new object[]
		{
			"int",
			58,
			58,
			1,
			null,
			4,
			16,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, n = new object[]
		{
			"real",
			59,
			59,
			1,
			null,
			4,
			24,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, R = new object[]
		{
			"money",
			60,
			60,
			1,
			null,
			8,
			19,
			4,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, b = new object[]
		{
			"datetime",
			61,
			61,
			1,
			null,
			8,
			23,
			3,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, C = new object[]
		{
			"float",
			62,
			62,
			1,
			null,
			8,
			53,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, M = new object[]
		{
			"sql_variant",
			98,
			98,
			1,
			null,
			8016,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, E = new object[]
		{
			"ntext",
			99,
			99,
			1,
			null,
			16,
			0,
			0,
			"SQL_Latin1_General_CP1_CI_AS",
			1,
			0,
			0,
			0,
			0,
			0
		}, G = new object[]
		{
			"bit",
			104,
			104,
			1,
			null,
			1,
			1,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, y = new object[]
		{
			"decimal",
			106,
			106,
			1,
			null,
			17,
			38,
			38,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, s = new object[]
		{
			"numeric",
			108,
			108,
			1,
			null,
			17,
			38,
			38,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, x = new object[]
		{
			"smallmoney",
			122,
			122,
			1,
			null,
			4,
			10,
			4,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, H = new object[]
		{
			"bigint",
			127,
			127,
			1,
			null,
			8,
			19,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, T = new object[]
		{
			"hierarchyid",
			240,
			128,
			1,
			null,
			892,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, o = new object[]
		{
			"geometry",
			240,
			129,
			1,
			null,
			-1,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, L = new object[]
		{
			"geography",
			240,
			130,
			1,
			null,
			-1,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, Z = new object[]
		{
			"varbinary",
			165,
			165,
			1,
			null,
			8000,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, UW = new object[]
		{
			"varchar",
			167,
			167,
			1,
			null,
			8000,
			0,
			0,
			"SQL_Latin1_General_CP1_CI_AS",
			1,
			0,
			0,
			0,
			0,
			0
		}, UU = new object[]
		{
			"binary",
			173,
			173,
			1,
			null,
			8000,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, UQ = new object[]
		{
			"char",
			175,
			175,
			1,
			null,
			8000,
			0,
			0,
			"SQL_Latin1_General_CP1_CI_AS",
			1,
			0,
			0,
			0,
			0,
			0
		}, UJ = new object[]
		{
			"timestamp",
			189,
			189,
			1,
			null,
			8,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, Uk = new object[]
		{
			"nvarchar",
			231,
			231,
			1,
			null,
			8000,
			0,
			0,
			"SQL_Latin1_General_CP1_CI_AS",
			1,
			0,
			0,
			0,
			0,
			0
		}, Ua = new object[]
		{
			"nchar",
			239,
			239,
			1,
			null,
			8000,
			0,
			0,
			"SQL_Latin1_General_CP1_CI_AS",
			1,
			0,
			0,
			0,
			0,
			0
		}, Up = new object[]
		{
			"xml",
			241,
			241,
			1,
			null,
			-1,
			0,
			0,
			null,
			1,
			0,
			0,
			0,
			0,
			0
		}, UV = new object[]
		{
			"sysname",
			231,
			256,
			1,
			null,
			256,
			0,
			0,
			"SQL_Latin1_General_CP1_CI_AS",
			1,
			0,
			0,
			0,
			0,
			0
		};

		/// <summary>
		/// Pr emits these 22 arrays in this order. Every array m can return is among them, so each
		/// user_type_id that LJE writes has a matching row here.
		/// </summary>
		private object[][] builtInTypes = new object[][]
		{
			LJf.W,
			LJf.U,
			LJf.J,
			LJf.k,
			LJf.a,
			LJf.V,
			LJf.i,
			LJf.F,
			LJf.n,
			LJf.b,
			LJf.C,
			LJf.E,
			LJf.G,
			LJf.y,
			LJf.H,
			LJf.Z,
			LJf.UW,
			LJf.UU,
			LJf.UQ,
			LJf.UJ,
			LJf.Uk,
			LJf.Ua
		};

		/// <summary>
		/// The built rows; when nonempty, Pr returns them unchanged.
		/// </summary>
		private diu<duL> rows = new diu<duL>();

		public LJf(LvL owner, CA[] columns) : base(owner, columns)
		{
		}

		public override Nv Pr()
		{
			if (this.rows.m() > 0)
			{
				return new LJC(this.ddg, this.rows, Ai.q);
			}
			// Numbers are written as text through string.Concat, so the int 8000 becomes "8000".
			for (int i = 0; i < this.builtInTypes.Length; i++)
			{
				duL row = mk.S();
				this.rows.Add(row);
				object[] type = this.builtInTypes[i];
				row.Ar("name", (string)type[0]);
				row.Ar("system_type_id", string.Concat(type[1]));
				row.Ar("user_type_id", string.Concat(type[2]));
				row.Ar("schema_id", string.Concat(type[3]));
				row.Ar("max_length", string.Concat(type[5]));
				row.Ar("precision", string.Concat(type[6]));
				row.Ar("scale", string.Concat(type[7]));
				// For types without a collation, collation_name is left unset rather than written
				// as empty.
				bool hasCollation = type[8] != null;
				if (hasCollation)
				{
					row.Ar("collation_name", string.Concat(type[8]));
				}
				row.Ar("is_nullable", string.Concat(type[9]));
				row.Ar("is_user_defined", string.Concat(type[10]));
				row.Ar("is_assembly_type", string.Concat(type[11]));
				row.Ar("default_object_id", string.Concat(type[12]));
				row.Ar("rule_object_id", string.Concat(type[13]));
				row.Ar("is_table_type", string.Concat(type[14]));
			}
			return new LJC(this.ddg, this.rows, Ai.q);
		}

		/// <summary>
		/// Clearing makes the next Pr rebuild from the same static arrays, which stay untouched.
		/// </summary>
		public override void PL()
		{
			this.rows.Clear();
		}

		/// <summary>
		/// Tests O() through a chain of equality checks. The first match wins, and any code not
		/// listed falls back to J, the "date" entry.
		/// </summary>
		public static object[] m(CA column)
		{
			// Code 16 is split on g(): a value above 8000 gives U ("text"), so 9000 maps to
			// "text", while 8000 or 50 maps to Uk ("nvarchar").
			bool isString = column.O() == 16;
			object[] result;
			if (isString)
			{
				bool isLong = column.g() > 8000;
				if (isLong)
				{
					result = LJf.U;
				}
				else
				{
					result = LJf.Uk;
				}
			}
			else
			{
				// Code 1 selects Z, the "varbinary" entry.
				bool isBinary = 1 == column.O() || column.O() == 1;
				if (isBinary)
				{
					result = LJf.Z;
				}
				else
				{
					// Codes 3, 5, 6, 7 and 8 select the "bit", "date", "timestamp", "decimal" and
					// "real" entries in turn.
					bool isBit = column.O() == 3;
					if (isBit)
					{
						result = LJf.G;
					}
					else
					{
						bool isDate = column.O() == 5;
						if (isDate)
						{
							result = LJf.J;
						}
						else
						{
							bool isTimestamp = column.O() == 6;
							if (isTimestamp)
							{
								result = LJf.UJ;
							}
							else
							{
								bool isDecimal = column.O() == 7;
								if (isDecimal)
								{
									result = LJf.y;
								}
								else
								{
									bool isReal = column.O() == 8;
									if (isReal)
									{
										result = LJf.n;
									}
									else
									{
										// Codes 2, 10, 11, 12, 15 and 17 select "tinyint",
										// "smallint", "int", "bigint", "float" and "time".
										bool isTinyInt = column.O() == 2;
										if (isTinyInt)
										{
											result = LJf.V;
										}
										else
										{
											bool isSmallInt = column.O() == 10;
											if (isSmallInt)
											{
												result = LJf.i;
											}
											else
											{
												bool isInt = column.O() == 11;
												if (isInt)
												{
													result = LJf.F;
												}
												else
												{
													bool isBigInt = column.O() == 12;
													if (isBigInt)
													{
														result = LJf.H;
													}
													else
													{
														bool isFloat = column.O() == 15;
														if (isFloat)
														{
															result = LJf.C;
														}
														else
														{
															bool isTime = column.O() == 17;
															if (isTime)
															{
																result = LJf.k;
															}
															else
															{
																// An unmatched code such as 4 or 20 gets the "date"
																// entry, the same array that code 5 returns.
																result = LJf.J;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
