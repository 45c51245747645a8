namespace ALRITRA
{
	/// <summary>
	/// Summary description for Sun.
	/// </summary>
	internal class Sun
	{
		/// <summary>
		/// Holds no state and does nothing on construction.
		/// </summary>
		public Sun()
		{
		}
	}
}
