/*
 * Exception type carrying no message or data beyond System.Exception's defaults.
 */
using System;

namespace Braveren.TaltaNia
{
	public class InvalidInterfaceException : System.Exception
	{
		public InvalidInterfaceException ()
        {
        }        
	}
}
