/*
 * Entry point: on an STA thread, hands all work to OperForm.Run.
 */
using System;

namespace uarm.Oper
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            OperForm.Run();
        }
    }
}
