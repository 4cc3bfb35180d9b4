/*
 * Lets tests reach a form's fields and methods by reflection and wait on conditions while the
 * message loop keeps running; the assembly attribute runs tests one at a time, since they share
 * the database, config file and open forms.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalviVia.Tests
{
    /// <summary>Reaches a form's private parts and runs its message loop while a test waits.</summary>
    internal static class Ui
    {
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            try
            {
                return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the called method's own exception instead of the reflection wrapper.
                throw e.InnerException;
            }
        }

        /// <summary>Pumps messages until done() holds; false once seconds have passed.</summary>
        public static bool PumpUntil(Func<bool> done, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // Checked before pumping, so done() is always evaluated at least once.
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
