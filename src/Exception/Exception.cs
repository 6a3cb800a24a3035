namespace Bralerio.AppServices.Exception
{
	/// <summary>
	/// The program's own exception type, raised by the bridges around system faults.
	/// </summary>
	public class Exception : System.Exception
	{
		public Exception(string message, System.Exception inner) : base(message, inner)
		{
		}
	}
}
