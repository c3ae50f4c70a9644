// Does the COM client's part, and no more: there is no COM here, so it creates KNmPlStn directly.
// Usage: mono example/bin/Debug/net48/Example.exe HOST:PORT USER PASSWORD
using System;
using System.Text;
using KNmPlStnBD;

class Example
{
    static void Main(string[] args)
    {
        var servidor = new KNmPlStn();
        servidor.Set_Appserver(args[0], "KNmPlStnWCF");
        object datos;
        string error;
        int resul = servidor.ProgramLogin(new object[] { args[1], args[2] }, out datos, out error);
        Console.WriteLine("ProgramLogin: " + resul + " " + error);
        if (resul != 0 && resul != 1)
        {
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            object owner = null, parametros = DBNull.Value;
            int errores, registros;
            servidor.AS_ApplyUpdates("dspEjemplo", Encoding.UTF8.GetBytes("paquete de ejemplo"), 0, out errores, ref owner);
            var paquete = (byte[])servidor.AS_GetRecords("dspEjemplo", -1, out registros, 0, null, ref parametros, ref owner);
            Console.WriteLine("Paquete leido: " + Encoding.UTF8.GetString(paquete));
        }
        servidor.Dispose();
    }
}
