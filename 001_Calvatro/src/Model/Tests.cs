/*
 * Describes one test panel as shown for selection: its sample and container type, volume,
 * instructions, temperature, method, cut-off, report and rate. It also carries a bool flag.
 */
namespace Calvatro.Model
{
    public class Tests
    {
        public long Id { get; set; }
        public string Panel_Name { get; set; }

        public string Sample_Type { get; set; }

        public string Container_Type { get; set; }

        public string Volume { get; set; }
        public string Test_Panel { get; set; }
        public string Instruction { get; set; }
        public string Temperature { get; set; }

        public string Method { get; set; }

        public string Ass_Cut_Off { get; set; }
        public string Report { get; set; }
        public string Rate { get; set; }
        public string Temp { get; set; }

        /// <summary>
        /// Being a bool, IsToggeled is false on each new instance unless a caller sets it.
        /// </summary>
        public bool IsToggeled { get; set; }

    }
}
