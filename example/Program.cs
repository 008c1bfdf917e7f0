// Does what the desktop client does: connects, logs in, writes and reads rows and runs a statement.
using System;
using KNmPxicbBD;

/// <summary>
/// Login has to come first. AppServerStub refuses every other call on a session that has not logged
/// in.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        var app = new KNmPxicb();
        // args[0] is the server's host:port and args[1] is the service name. AppServer's Main
        // takes the same pair to open its host.
        app.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        Console.WriteLine("ProgramLogin: " + app.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error)
            + " " + string.Join(",", (object[])dataOut));

        int errorCount, recsOut;
        object ownerData = null, parms = DBNull.Value;
        app.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0,
            out errorCount, ref ownerData);
        Console.WriteLine("AS_ApplyUpdates: 2 rows, ErrorCount " + errorCount);

        // Count -1 asks for every stored row. Against a freshly started AppServerStub, this prints
        // the two rows written above, in order, and RecsOut 2.
        var rows = (object[])app.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parms, ref ownerData);
        foreach (object[] row in rows) Console.WriteLine("AS_GetRecords row: " + string.Join(", ", row));
        Console.WriteLine("AS_GetRecords RecsOut: " + recsOut);

        Console.WriteLine("AS_GetProviderNames: " + string.Join(", ", (object[])app.AS_GetProviderNames()));
        Console.WriteLine("BuscarFechaServidor: " + app.BuscarFechaServidor());
        Console.WriteLine("EjecutarSQL: " + app.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)
            + " " + string.Join(",", (object[])dataOut));
        app.Dispose();
    }
}
