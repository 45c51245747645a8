namespace ALRITRA
{
	public class CVfrBase
	{ // base record of the vfr database

		/// <summary>
		/// Serves as the record's position and the key it is collated by.
		/// </summary>
		public COORDINATE m_C; // collated index

		public string m_IDENT;
		public string m_Country;
		public ushort m_State;

	}
} // namespace ALRITRA
