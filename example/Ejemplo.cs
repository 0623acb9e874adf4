using System;
using System.Linq;
using KNmFuelaBD;

namespace Ejemplo
{
    /// <summary>
    /// Does the desktop program's part: creates KNmFuela, points it at the application server and
    /// logs in, then asks for the server's date and sends the remaining arguments through Generic.
    /// Arguments: host port user password [items...]
    /// </summary>
    class Programa
    {
        static Int32 Main(String[] args)
        {
            using (KNmFuela kNmFuela = new KNmFuela())
            {
                kNmFuela.Set_Appserver(args[0], args[1]);
                Object datos;
                String txtError;
                Int32 resultado = kNmFuela.ProgramLogin(new Object[] { args[2], args[3] }, out datos, out txtError);
                Console.WriteLine(resultado);
                if (resultado == 1)
                {
                    Console.WriteLine(txtError);
                    return 1;
                }
                Console.WriteLine(kNmFuela.BuscarFechaServidor());
                Object salida;
                Console.WriteLine(kNmFuela.Generic(args.Skip(4).ToArray<Object>(), out salida));
                Console.WriteLine(String.Join(" ", (Object[])salida));
                return 0;
            }
        }
    }
}
