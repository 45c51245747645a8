namespace ALRITRA
{
    /// <summary>
    /// m_End always holds the two runway ends, drawn and printed in the order 0 then 1.
    /// </summary>
    public class CRunway
    {
        public uint m_ID;
        public ushort m_Length;
        public byte m_Width;
        public byte m_Surface;
        public CRunwayEnd[] m_End; // 2x

        /// <summary>
        /// Values run in the same order as the surface names in CAirport, which are looked up by
        /// number.
        /// </summary>
        public enum RWY_SFC
        {
            U, //unknown 0
            ASP, //asphalt 1
            CON, //concreate 2
            COP, //composite >50% conc/asp  3
            BIT, //bituminuour  4
            PEM, // permanent 5
            PER, // permanent 6
            HAR, // 7
            CLA, //clay 8
            COM, //composite <50% conc/asp 9
            COR, // Coral 10
            GRE, //graded/soil
            GRS, //grass
            GVL, //gravel
            ICE, //
            LAT, //Laterite 15
            MAC, //Mcadam 16
            MEM, // membrane
            MIX, // 18
            PSP, // plastic mats
            SAN, // sand
            SNO, //snow
            UNP, //  22:  unpaved 
            UNK, //unknown 23
            DRT,
        }
    }
}
