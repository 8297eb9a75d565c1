using System;
using Utils;

namespace CalroVio.NewPages;

/// <summary>
/// ISBN value object
/// </summary>
public class ISBN{
	public readonly string Value;

	/// <summary>
	/// Private, so every Value has passed IsISBN.
	/// </summary>
	private ISBN(string isbn){
		this.Value=isbn;
	}

	/// <summary>
	/// Parses the specified string to ISBN.
	/// </summary>
	/// <exception cref="FormatException"></exception>
	public static ISBN Parse(string s){
		if(s.IsISBN()) return new ISBN(s);
		throw new FormatException($"string '{s}' is not a ISBN");
	}

	/// <summary>
	/// Parses the specified string to ISBN.
	/// </summary>
	public static bool TryParse(string s,out ISBN? result){
		if(s.IsISBN()){
			result=new ISBN(s);
			return true;
		}

		result=null;
		return false;
	}

	public override string ToString(){
		return "ISBN("+Value+")";
	}

	public override bool Equals(object? obj){
		// Exact type match keeps equality symmetric between subclass and base instances; Value
		// compares ordinally.
		if(obj is ISBN other && this.GetType()==obj.GetType() && this.Value.Equals(other.Value))
			return true;
		return false;
	}

	public override int GetHashCode(){
		return Value.GetHashCode();
	}

	/// <summary>
	/// Object.Equals treats two nulls as equal and avoids recursing into this operator.
	/// </summary>
	public static bool operator ==(ISBN? a,ISBN? b){ return Object.Equals(a,b); }

	public static bool operator !=(ISBN? a,ISBN? b){ return !Object.Equals(a,b); }
}
