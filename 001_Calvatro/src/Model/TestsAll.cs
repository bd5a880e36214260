/*
 * Describes a test panel with the same descriptive fields as Tests, but with no Rate. In its place
 * it adds record-state and audit fields and two more spare strings. Every value except Id and the
 * bool flag is a string, and the class has no logic of its own.
 */
namespace Calvatro.Model
{
	public class TestsAll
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
        public string Report{ get; set; }
        public string Rec_State { get; set; }
        
        public string Rec_Count { get; set; }
        
        public string Rec_Operation { get; set; }
        
        public string Modify_By { get; set; }
       
       public string Modify_On { get; set; }

       public string Temp { get; set; }
       public string Temp1 { get; set; }
       public string Temp2 { get; set; }
         /// <summary>
         /// IsToggeled starts false on each new instance; no code in this class changes it.
         /// </summary>
         public bool IsToggeled { get; set; }

    }
}
