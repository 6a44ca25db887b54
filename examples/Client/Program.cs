// Plays the part of the payroll application that calls KNmPrapr through COM: connects, logs
// in, calls each job once on sample values and prints what comes back.
// Run: mono Client.exe host:port service user password
namespace Client
{
    using System;
    using System.Linq;
    using KNmPraprBD;

    public static class Program
    {
        /// <summary>
        /// Writes an object array as braces around its elements, recursing into nested arrays, so
        /// {"ana", {1, 2}} prints as {ana, {1, 2}}. Any other value goes through Convert.ToString,
        /// which turns null into an empty string.
        /// </summary>
        private static string Show(object value)
        {
            object[] array = value as object[];
            return array != null ? "{" + string.Join(", ", array.Select(Show)) + "}" : Convert.ToString(value);
        }

        /// <summary>
        /// Expects four arguments: host:port, service name, user and password. It indexes them
        /// directly, so fewer than four throws IndexOutOfRangeException. It returns 1 after
        /// printing the error when the login answers 1, and returns 0 once every call has run.
        /// </summary>
        public static int Main(string[] args)
        {
            KNmPrapr k = new KNmPrapr();
            // Must come before every other call. The tests show that a KNmPrapr never given a
            // server throws COMException.
            k.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // User and password travel as one object array. The tests show that a refused login
            // gives 1 and fills error.
            if (k.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Show(dataOut));

            int count;
            // The same OwnerData object is passed by ref to every provider call below.
            object owner = "";
            object prms = new object[] { "2026", 12 };
            Console.WriteLine("AS_GetRecords: " + k.AS_GetRecords("Empleados", -1, out count, 0, "SELECT * FROM EMPLEADOS", ref prms, ref owner) + " (" + count + ")");
            // count is reused here as the out error count.
            Console.WriteLine("AS_ApplyUpdates: " + k.AS_ApplyUpdates("Empleados", "cambios", 0, out count, ref owner) + " (" + count + " errores)");
            Console.WriteLine("AS_GetProviderNames: " + k.AS_GetProviderNames());
            Console.WriteLine("AS_GetParams: " + k.AS_GetParams("Empleados", ref owner));
            Console.WriteLine("AS_DataRequest: " + k.AS_DataRequest("Empleados", new object[] { "codigo", 7 }));
            Console.WriteLine("AS_RowRequest: " + k.AS_RowRequest("Empleados", "fila 7", 1, ref owner));
            prms = "";
            k.AS_Execute("Empleados", "UPDATE EMPLEADOS", ref prms, ref owner);
            Console.WriteLine("AS_Execute: " + prms);
            Console.WriteLine("Generic: " + k.Generic(new object[] { "G1", 1 }, out dataOut) + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + k.BuscarFechaServidor());
            // "A" is sent as the user type and the login user as the user code. dataOut gets one
            // entry per program.
            k.BuscarPathProgramaArreglo(new object[] { "NOMINA", "LIQUIDA" }, "-p", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            k.ActualizarSalidas("NOMINA");
            Console.WriteLine("ActualizarSalidas: enviado");
            k.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: enviado");
            Console.WriteLine("GenerarRMT: " + k.GenerarRMT(new object[] { "EMP01", "2026-12" }));
            Console.WriteLine("EjecutarSQL: " + k.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error) + " " + Show(dataOut) + " " + error);
            Console.WriteLine("Procesar: " + k.Procesar(new object[] { "P1", 3 }, out dataOut, out error) + " " + Show(dataOut) + " " + error);
            Console.WriteLine("Progreso: " + k.Progreso(new object[] { "P1" }, out dataOut, out error) + " " + Show(dataOut) + " " + error);
            // The tests check that this leaves the channel in the Closed state.
            k.Dispose();
            Console.WriteLine("Dispose: canal cerrado");
            return 0;
        }
    }
}
