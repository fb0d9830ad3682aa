/*
 * Saves and loads a project as JSON: UserData carries every input as text or text arrays, Save
 * serialises it to a file, and Load reads it back with settings that skip unknown keys and report
 * bad values without stopping.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using Newtonsoft.Json;

namespace LoopCalc
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Every value here is a string, so parsing into numbers happens wherever the model is
        /// filled from it.
        /// </summary>
        public class UserData
        {
            public string Title { get; set; }
            public string Version { get; set; }
            public string Panel { get; set; }  //radiobutton panel 0,1,2 iRISx8, iRISx4, SIMPLEX
            public string[][] Det { get; set; }
            public string[][] Mod { get; set; }
            public string[][] Acc { get; set; }
            public string[][] Snd { get; set; }
            public string[] TT { get; set; }
            public string[] CS { get; set; }
            public string[] Rc { get; set; }
            public string[] LL { get; set; }
            public string[] Per { get; set; }
            public string[] Bat { get; set; }
            public string CapAh { get; set; }
            public string MaxWEA { get; set; }
            public string MaxDPW { get; set; }
            public string[][] DPW { get; set; }
        }

        public class JsonConfigFile
        {
            /// <summary>
            /// For a value that fails to deserialise, shows its member name with "?" and marks the
            /// error handled, so Load carries on and that property keeps its default.
            /// </summary>
            private static void OnError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
            {
                var currentError = args.ErrorContext.Member as string;
                if (currentError != null)
                    MessageBox.Show(currentError + "?");

                args.ErrorContext.Handled = true;
            }

            // Save JSON File
            public void Save(string filename, UserData userInputs)
            {
                // write JSON directly to a file  
                string json = JsonConvert.SerializeObject(userInputs);
                // Overwrites any existing file of that name.
                File.WriteAllText(filename, json, Encoding.UTF8);
            }

            // Load JSON File
            public UserData Load(string filename)
            {
                // Keys in the file with no matching property are skipped silently, and a property
                // absent from the file stays null.
                JsonSerializerSettings jss = new JsonSerializerSettings() {
                    Error = OnError,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                // File errors such as a missing file are not caught here and reach the caller.
                string json = File.ReadAllText(filename);
                return JsonConvert.DeserializeObject<UserData>(json, jss);
            }

        }
    }
}
