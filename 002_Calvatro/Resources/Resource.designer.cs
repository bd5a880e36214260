// The resource ids the Android build generates from Resources/ (only those the code reads).
namespace Calvatro.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f040000;
            public const int Toolbar = 0x7f040001;
        }
    }
}
