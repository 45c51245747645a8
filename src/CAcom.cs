/*
 * Stores one airport communication record: service type, frequency text and an optional index into
 * opening-hours text, which CAirport reads to build its Radio lines.
 */
namespace ALRITRA
{
    public class CAcom
    {
        public uint m_ID;
        public COMM_TYPE m_CommType;
        /// <summary>
        /// Zero means no hours text; any other value indexes AvDb.FrequencyHours.
        /// </summary>
        public ushort m_iAcomRemarks;
        public string aFrequency;

        /// <summary>
        /// Values run from 0 in declaration order, and CAirport indexes its frequency-name table
        /// with them, so that table must follow this order.
        /// </summary>
        public enum COMM_TYPE : short
        {
        UNKNOWN,
        A_D,
        A_G ,
               AAS,
              ACC,
              ACP,
               AFIS,
               APP ,
               ARR ,
               ARSA ,
              ARTC ,
               ASOS,
                ATIS ,
               AWOS ,
              CAC ,
                CLD ,
               CNTR ,
              CTAF ,
                 DEP,
              DIR ,
               EMR ,
               FCC ,
               FOC ,
               FSS ,
               GCA ,
                GCCD ,
              GND,
               GTE ,
               HEL ,
               INFO ,
               MISC ,
               MULT ,
              ODP ,
              OPS ,
               PFLT ,
               PMSV ,
               POST ,
               PTD ,
               RCO ,
               RDO ,
               RDR ,
               RFSS,
               RMP ,
               SFA ,
               TCA ,
               TRSA ,
              TWR ,
                UNIC,
                AWIB,
        }
	};
}
