namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// One enum constant with both its signed and its unsigned value.
    /// </summary>
    public class CEnumMember
    {
        private string _name;
        private long _signedConstant;
        private ulong _unsignedConstant;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public long SignedConstant
        {
            get { return _signedConstant; }
            set { _signedConstant = value; }
        }

        public ulong UnsignedConstant
        {
            get { return _unsignedConstant; }
            set { _unsignedConstant = value; }
        }
    }
}
