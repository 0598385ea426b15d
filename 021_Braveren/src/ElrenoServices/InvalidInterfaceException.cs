using System;

namespace Braveren.ElrenoServices
{
	/// <summary>
	/// Thrown when an interface is invalid. It carries no message.
	/// </summary>
	public class InvalidInterfaceException : System.Exception
	{
		public InvalidInterfaceException ()
        {
        }        
	}
}
