// Stand-in for the native media database's query evaluator: the XML query language
// (<SELECT FIELD="..." CONDITION="...">value</SELECT>, <AND>, <OR>, <NOT>) applied to one record.
using System;
using System.Globalization;
using System.Xml;

public class FcQuery
{
	private XmlElement _root;

	/// <summary>
	/// Parses the expression; an empty or malformed one throws FormatException.
	/// </summary>
	public FcQuery( string expression )
	{
		if ( String.IsNullOrEmpty( expression ) )
		{
			throw new FormatException( "empty query" );
		}
		XmlDocument doc = new XmlDocument();
		try
		{
			doc.LoadXml( expression );
		}
		catch ( XmlException e )
		{
			throw new FormatException( e.Message, e );
		}
		_root = doc.DocumentElement;
		Check( _root );
	}

	public bool Matches( FcRecord record )
	{
		return Evaluate( _root, record );
	}

	private static void Check( XmlElement e )
	{
		switch ( e.Name )
		{
			case "AND":
			case "OR":
			case "NOT":
				foreach ( XmlNode child in e.ChildNodes )
				{
					XmlElement c = child as XmlElement;
					if ( c == null )
					{
						throw new FormatException( "text inside " + e.Name );
					}
					Check( c );
				}
				break;
			case "SELECT":
				// Evaluating against an empty record finds unknown fields and conditions and bad numbers.
				Select( e, new FcRecord() );
				break;
			default:
				throw new FormatException( "unknown element " + e.Name );
		}
	}

	private static bool Evaluate( XmlElement e, FcRecord record )
	{
		switch ( e.Name )
		{
			case "AND":
				foreach ( XmlElement c in e.ChildNodes )
				{
					if ( !Evaluate( c, record ) )
					{
						return false;
					}
				}
				return true;
			case "OR":
				foreach ( XmlElement c in e.ChildNodes )
				{
					if ( Evaluate( c, record ) )
					{
						return true;
					}
				}
				return false;
			case "NOT":
				foreach ( XmlElement c in e.ChildNodes )
				{
					if ( Evaluate( c, record ) )
					{
						return false;
					}
				}
				return true;
			default:
				return Select( e, record );
		}
	}

	private static bool Select( XmlElement e, FcRecord r )
	{
		string field = e.GetAttribute( "FIELD" );
		string cond = e.GetAttribute( "CONDITION" );
		string value = e.InnerText;

		switch ( field )
		{
			case "DataType":
				return CompareNumber( r.AssetType, ParseNumber( value, false ), cond );
			case "Rating":
				return CompareNumber( r.Rating, ParseNumber( value, false ), cond );
			case "Status":
				return CompareNumber( r.StatusFlags, ParseNumber( value, true ), cond );
			case "FX.TypeFlags":
				return CompareNumber( r.TypeFlags, ParseNumber( value, true ), cond );
			case "Tag":
				CheckTextCondition( cond );
				foreach ( string tag in r.Tags )
				{
					if ( CompareText( tag, value, cond ) )
					{
						return true;
					}
				}
				return false;
			case "Name":
				return CompareText( r.DisplayName, value, cond );
			case "Comment":
				return CompareText( r.Comment, value, cond );
			case "Guid":
				return CompareText( r.Guid.ToString( "D" ), value, cond );
			case "File.CRC":
				return CompareText( r.Crc.ToString( "D" ), value, cond );
			case "File.FullPath":
				return ComparePath( r.Path, value, cond );
			case "File.Path":
				return ComparePath( Directory( r.Path ), value, cond );
			case "File.Name":
				return CompareText( r.Path == null ? null : System.IO.Path.GetFileNameWithoutExtension( Normalize( r.Path ) ), value, cond );
			case "File.Extension":
				return CompareText( r.Path == null ? null : System.IO.Path.GetExtension( Normalize( r.Path ) ), value, cond );
			case "FX.Path":
				return ComparePath( r.GroupName, value, cond );
			default:
				throw new FormatException( "unknown field " + field );
		}
	}

	private static long ParseNumber( string value, bool hex )
	{
		long result;
		if ( !long.TryParse( value.Trim(), hex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out result ) )
		{
			throw new FormatException( "not a number: " + value );
		}
		return result;
	}

	private static bool CompareNumber( long field, long value, string cond )
	{
		switch ( cond )
		{
			case "EQU": return field == value;
			case "NEQ": return field != value;
			case "GTR": return field > value;
			case "GTE": return field >= value;
			case "LSS": return field < value;
			case "LTE": return field <= value;
			case "TST": return ( field & value ) != 0;
			case "TNT": return ( field & value ) == 0;
			case "TEQ": return ( field & value ) == value;
			default: throw new FormatException( "unknown condition " + cond );
		}
	}

	private static void CheckTextCondition( string cond )
	{
		CompareText( "", "", cond );
	}

	private static bool CompareText( string field, string value, string cond )
	{
		field = field ?? "";
		switch ( cond )
		{
			case "EQU": return String.Compare( field, value, StringComparison.OrdinalIgnoreCase ) == 0;
			case "NEQ": return String.Compare( field, value, StringComparison.OrdinalIgnoreCase ) != 0;
			case "CNT": return field.IndexOf( value, StringComparison.OrdinalIgnoreCase ) >= 0;
			case "PEQ": return field.StartsWith( value, StringComparison.OrdinalIgnoreCase );
			case "GTE": return String.Compare( field, value, StringComparison.OrdinalIgnoreCase ) >= 0;
			case "LTE": return String.Compare( field, value, StringComparison.OrdinalIgnoreCase ) <= 0;
			default: throw new FormatException( "unknown condition " + cond );
		}
	}

	/// <summary>
	/// Paths compare with '/' separators; a prefix match is taken on whole folders ("c:/media/"
	/// matches "c:/media" and its subfolders).
	/// </summary>
	private static bool ComparePath( string field, string value, string cond )
	{
		field = Normalize( field );
		value = Normalize( value );
		if ( cond == "EQU" || cond == "NEQ" )
		{
			return CompareText( field.TrimEnd( '/' ), value.TrimEnd( '/' ), cond );
		}
		if ( cond == "PEQ" )
		{
			return CompareText( field.TrimEnd( '/' ) + "/", value, cond );
		}
		return CompareText( field, value, cond );
	}

	private static string Directory( string path )
	{
		if ( String.IsNullOrEmpty( path ) )
		{
			return "";
		}
		path = Normalize( path );
		int slash = path.LastIndexOf( '/' );
		return slash < 0 ? "" : path.Substring( 0, slash );
	}

	public static string Normalize( string path )
	{
		return ( path ?? "" ).Replace( '\\', '/' );
	}
}
