namespace Belvador
{
    /// <summary>
    /// Values shared by every MSAPI frame: the radio's protocol version, which decides 32- or
    /// 16-byte sectors, and the CID read back from the radio's sectors.
    /// </summary>
    public static class GlobalAPN
    {
        public static int ProtocolVersion { get; set; }
        public static uint CID { get; set; }
    }
}
