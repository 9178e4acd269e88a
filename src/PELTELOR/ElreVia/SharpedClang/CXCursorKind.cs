namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// The cursor kinds in use here, with libclang's own numbering.
    /// </summary>
    internal enum CXCursorKind
    {
        CXCursor_StructDecl       = 2,
        CXCursor_UnionDecl        = 3,
        CXCursor_FieldDecl        = 6,
        CXCursor_EnumConstantDecl = 7,
        CXCursor_FunctionDecl     = 8,
        CXCursor_ParmDecl         = 10
    }
}
