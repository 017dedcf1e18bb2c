/// <summary>
/// Enums held by the Sql interface's AcDb and DbType properties; DbType lists five back ends
/// numbered 0 to 4.
/// </summary>
public enum AcDb
{
    Main = 1,
    IP = 2
}

public enum DbType
{
    Access = 0,
    SqlServer = 1,
    Odbc = 2,
    Oracle = 3,
    OleDb = 4
}
