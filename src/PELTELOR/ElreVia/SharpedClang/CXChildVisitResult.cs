namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// The values match libclang's CXChildVisitResult, which a visitor returns to it.
    /// </summary>
    internal enum CXChildVisitResult
    {
        CXChildVisit_Continue = 1,
        CXChildVisit_Recurse  = 2
    }
}
