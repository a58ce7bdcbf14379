/*
 * Entry point: builds one App, runs it, and disposes it once Run returns.
 */
using System;

namespace Pelleren.Viewer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            using (var app = new App())
            {
                app.Run();
            }
        }
    }
}
