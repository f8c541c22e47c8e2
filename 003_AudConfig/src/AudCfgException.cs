namespace AudConfig
{
	using System;

	/// <summary>
	/// Summary description for AudCfgException.
	/// </summary>
	public class AudCfgException : ApplicationException
	{
		/// <summary>
		/// innerException may be null; in AudCfgDataFunction only the parse failure passes one.
		/// </summary>
		public AudCfgException(string message, Exception innerException):
			base(message, innerException)
		{
		}
	}
}
