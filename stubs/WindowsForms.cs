// Stands in for System.Windows.Forms (the MessageBox of the crash handler in Program.cs),
// which cannot load into the .NET process MonoGame runs in: the message goes to standard error.
using System;

namespace System.Windows.Forms
{
    public static class MessageBox
    {
        public static void Show(string text)
        {
            Console.Error.WriteLine(text);
        }
    }
}
