namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// The type kinds in use here, with libclang's own numbering; other kinds read as scalars.
    /// </summary>
    internal enum CXTypeKind
    {
        CXType_Void            = 2,
        CXType_Pointer         = 101,
        CXType_Record          = 105,
        CXType_Enum            = 106,
        CXType_Typedef         = 107,
        CXType_ConstantArray   = 112,
        CXType_IncompleteArray = 114,
        CXType_VariableArray   = 115,
        CXType_Elaborated      = 119
    }
}
