// Stand-in for Plugin.Share (a device plugin no registry here serves): there is no browser here,
// so opening one prints the address on the screen.
using System;
using System.Threading.Tasks;

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> OpenBrowser(string url);
    }
}

namespace Plugin.Share
{
    public class CrossShare : Abstractions.IShare
    {
        public static Abstractions.IShare Current { get; } = new CrossShare();

        public Task<bool> OpenBrowser(string url)
        {
            Console.WriteLine("[browser] " + url);
            return Task.FromResult(true);
        }
    }
}
