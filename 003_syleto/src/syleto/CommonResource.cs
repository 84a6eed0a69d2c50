/*
 * Supplies fixed English error texts as public static string fields and builds the parameterized
 * ones in static methods that quote each argument inside a sentence. Each method concatenates and
 * returns a new string on every call, and none caches or looks anything up. Every string argument
 * shows as empty when null, either through an explicit check or because C# string concatenation
 * treats null as empty. The one exception is CannotConvert, which calls ToString on its object
 * argument and so needs a non-null value. LoginFailed builds on the LoginFailedForUser field
 * rather than repeating its text.
 */
using System;

namespace syleto
{
	/// <summary>
	/// Every member is static, but the class is not declared static, so it still gets a default
	/// constructor.
	/// </summary>
	internal class CommonResource
	{
		public static string UnknownCommand = "Unknown command.";

		public static string ConnectionNotOpened = "The connection is not opened.";

		public static string DatabaseNameEmpty = "The database name cannot be empty.";

		public static string UserNameEmpty = "The user name cannot be empty.";

		public static string PasswordEmpty = "The password of user cannot be empty.";

		/// <summary>
		/// Ends with an opening quote that LoginFailed closes after appending the user name.
		/// </summary>
		public static string LoginFailedForUser = "Login failed for user '";

		public static string ConnectionStringEmpty = "The connection string cannot be empty.";

		public static string ProviderPrefixEmpty = "The provider prefix cannot be empty.";

		public static string ConnectionNull = "The connection cannot be null.";

		public static string PropertyBagNull = "The property bag cannot be null.";

		public static string SqlTextNull = "The SQL text cannot be null.";

		public static string ProcedureNameNull = "The procedure name cannot be null.";

		public static string FunctionNameNull = "The function name cannot be null.";

		public static string ParametersNull = "The parameters cannot be null.";

		public static string SchemaDatabaseNull = "The schema database cannot be null.";

		public static string NoDatabaseSelected = "No database selected.";

		public static string DatabaseChanged = "Database Changed.";

		public static string NoPreparedStatement = "No prepared SQL statement.";

		/// <summary>
		/// The embedded \r\n breaks put each example statement on its own line of the message.
		/// </summary>
		public static string ProcedureParametersMustBeNamed = "Parameters to a stored procedure must be explicitly named, please set the variables and pass the variable name as parameters to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)";

		public static string InvalidParameterCount = "The number of parameters specified is not valid.";

		/// <summary>
		/// Holds the same text as InvalidParameterCount.
		/// </summary>
		public static string InvalidParameterNumber = "The number of parameters specified is not valid.";

		public static string HandshakeNecessary = "Handshake is necessary for communication.";

		public static string ColumnIndexNotSupported = "The column index is not supported from non-query result.";

		public static string StatementNotPrepared = "The statement is not prepared.";

		public static string NoCurrentRow = "No current row.";

		public static string InvalidRowPacket = "Invalid row packet.";

		public static string InvalidColumnCount = "Invalid column count.";

		public static string InvalidDataResultType = "Invalid data result type.";

		public static string InvalidPacketHeader = "Invalid packet header.";

		public static string InvalidContinuousPacketHeader = "Invalid continuous packet header.";

		public static string InvalidPacketSize = "Invalid packet size.";

		public static string InvalidHandshakeData = "Invalid handshake application data.";

		public static string ProtocolVersionTooLow = "The protocol version must greater than 4.1.";

		public static string OnlyProtocolVersion10 = "Support the protocol version 10 only.";

		public static string InvalidAuthSwitchPacket = "Invalid authentication switch request packet";

		public static string ExpectEofPacket = "Expect an EOF packet.";

		public static string InvalidResponsePacket = "Invalid response packet from server.";

		public static string NoExpectedResponsePacket = "No expected response packet from server.";

		public static string ErrorCreatingHandshakePacket = "Error creating handshake initialization packet.";

		public static string ErrorCreatingEofPacket = "Error creating EOF packet.";

		public static string ErrorCreatingFieldPacket = "Error creating field packet.";

		public static string ErrorCreatingDataPacket = "Error creating data packet.";

		public static string ErrorCreatingResultSetHeaderPacket = "Error creating result set header packet.";

		public static string CannotListFields = "Cannot list fields for table";

		public static string OperationTimeout = "The operation is timeout.";

		public static string EmptyStatement = "Empty statement.";

		public static string SyntaxError = "Syntax error.";

		public static string PrimaryKeyOnlyCriteria = "The primary key must be the only criteria of SQL statement.";

		public static string LikeOrWhereMissing = "LIKE or WHERE clause is missing.";

		public static string FromMissing = "FROM clause is missing.";

		public static string InputParameterCountMismatch = "The input parameter counts do not match.";

		public static string NoProcedureOrFunction = "No 'PROCEDURE' or 'FUNCTION' defines.";

		public static string DataPacketNull = "The data packet cannot be null.";

		public static string CannotReadStream = "Cannot read bytes from the stream.";

		public static string CannotWriteStream = "Cannot write bytes to the stream.";

		public static string NoParserOrStatement = "No parser or statement.";

		public static string TypeNotSupported = "The type is not supported.";

		public static string SettingNotSupported = "The setting is not found or supported.";

		public static string TransactionActionNotSupported = "The transaction action is not supported.";

		public static string UnknownOptionToken(byte token)
		{
			// The byte is rendered in decimal, so token 255 gives "Unknown PL_OPTION_TOKEN '255'".
			string result = "Unknown PL_OPTION_TOKEN '" + token.ToString() + "'";
			return result;
		}

		public static string NotSupported(string name)
		{
			string result = name + " is not supported.";
			return result;
		}

		public static string UnexpectedPacketType(short expectedType, short actualType)
		{
			// The text names the actual type before the expected one, the reverse of the parameter
			// order, so UnexpectedPacketType(1, 2) yields "Unexpected TDS Packet Type '2'. It
			// expects a '1' packet."
			string result = "Unexpected TDS Packet Type '" + actualType.ToString() + "'. It expects a '" + expectedType.ToString() + "' packet.";
			return result;
		}

		public static string FeatureNotSupportedInVersion(string feature, string version)
		{
			// The version goes inside parentheses with no trailing period, so ("X", "2") gives
			// "The feature 'X' is not supported in version(2)".
			string result = "The feature '" + feature + "' is not supported in version(" + version + ")";
			return result;
		}

		public static string CannotConvert(object value, string typeName)
		{
			// ToString is called on value, so a null value throws NullReferenceException before
			// any text is built, while a null typeName just shows as ''.
			string result = "The Object '" + value.ToString() + "' can't be converted to '" + typeName + "'.";
			return result;
		}

		public static string InvalidLengthForType(int length, string typeName)
		{
			// The int is converted by string concatenation, so InvalidLengthForType(-1, "int")
			// gives "The length '-1' is invalid for type 'int'.".
			string result = "The length '" + length + "' is invalid for type '" + typeName + "'.";
			return result;
		}

		public static string UnknownPacketType(short packetType)
		{
			string result = "Unknown TDS Packet Type '" + packetType.ToString() + "'";
			return result;
		}

		public static string InvalidPacket(string packetName)
		{
			string result = "Invalid '" + packetName + "' packet.";
			return result;
		}

		public static string DatabaseExists(string database)
		{
			// A null name prints as empty quotes, giving "The database '' already exists." rather
			// than failing.
			return "The database '" + ((database == null) ? "" : database) + "' already exists.";
		}

		public static string PacketNotSupported(string packetName)
		{
			return "The packet '" + ((packetName == null) ? "" : packetName) + "' is not supported.";
		}

		public static string StatementNotSupported(string statement)
		{
			return "The SQL statement '" + ((statement == null) ? "" : statement) + "' is not supported.";
		}

		public static string RequestTypeNotSupported(int requestType)
		{
			return "The Request Type '" + requestType.ToString() + "' is not supported.";
		}

		/// <summary>
		/// Takes a numeric type code, while DataTypeNotSupported below takes a type name, and both
		/// produce the same sentence shape.
		/// </summary>
		public static string DataTypeCodeNotSupported(int dataType)
		{
			return "The data type '" + dataType.ToString() + "' is not supported.";
		}

		public static string DataTypeNotSupported(string dataType)
		{
			// C# concatenation turns a null dataType into an empty string, which matches the
			// result of the helpers that check for null explicitly.
			return "The data type '" + dataType + "' is not supported.";
		}

		public static string NullNotSupportedForType(string typeName)
		{
			return "The null value is not supported for type '" + typeName + "'.";
		}

		public static string VariableNotFound(string variable)
		{
			return "The variable '" + ((variable == null) ? "" : variable) + "' cannot be found.";
		}

		public static string ProcedureNotFound(string procedure)
		{
			return "The stored procedure '" + ((procedure == null) ? "" : procedure) + "' cannot be found.";
		}

		public static string VariableAlreadyDeclared(string variable)
		{
			return "The variable name '" + ((variable == null) ? "" : variable) + "' has already been declared. Variable names must be unique within a query batch or stored procedure.";
		}

		public static string ColumnNotFound(string column)
		{
			return "The column ' " + ((column == null) ? "" : column) + "' cannot be found in result.";
		}

		public static string SqlSyntaxError(string sql)
		{
			// The whole SQL text is embedded between the quotes untrimmed, so a long statement
			// yields a long message.
			return "There is an error in the SQL syntax; check the manual that corresponds to your server for the right syntax for SQL '" + ((sql == null) ? "" : sql) + "'.";
		}

		public static string MissingParameter(string routine, string parameter)
		{
			// MissingParameter("p1", "@id") returns "Procedure or function 'p1' expects parameter
			// '@id', which was not supplied."
			string result = "Procedure or function '" + routine + "' expects parameter '" + parameter + "', which was not supplied.";
			return result;
		}

		public static string LoginFailed(string user)
		{
			// Reads the field at call time, so LoginFailed("admin") gives "Login failed for user
			// 'admin'.".
			return CommonResource.LoginFailedForUser + user + "'.";
		}

		public static string TransactionAlreadyStarted()
		{
			// Takes no arguments and returns the same fixed sentence on every call, unlike the
			// parameterized helpers above.
			return "Invalid transaction begin operation, there is a started transaction for current connection.";
		}

		public static string InvalidDescriptor(long descriptor)
		{
			// The long descriptor prints in decimal, with a minus sign for negative values.
			return "The descriptor '" + descriptor.ToString() + "' is invalid.";
		}

		public static string FunctionNotSupported(string function)
		{
			string result = "The function '" + function + "' is not supported.";
			return result;
		}
	}
}
