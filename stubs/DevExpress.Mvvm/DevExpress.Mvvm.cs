// Stand-in for the DevExpress.Mvvm package (not served): only the members the program calls.
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    /// <summary>A command whose work runs asynchronously.</summary>
    public interface IAsyncCommand : ICommand
    {
    }
}

namespace DevExpress.Mvvm.Native
{
    public static class EnumerableExtensions
    {
        /// <summary>Runs the action on each item, in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>The position of the first item that matches, or -1.</summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
