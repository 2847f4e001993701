/*
 * Parses the -infile and -outfile startup options, each taking the next argument as its path, and
 * opens the main window with them. An option that is not given stays an empty string.
 */
using System.Windows;

namespace UniqueTable
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private void Main(object sender, StartupEventArgs e)
        {
            string infile = "";
            string outfile = "";

            for (int i = 0; i < e.Args.Length; ++i)
            {
                // Matching ignores case. Unknown arguments are skipped, and a repeated option
                // keeps its last value.
                switch (e.Args[i].ToLower())
                {
                    case "-infile":
                        infile = e.Args[++i];
                        break;
                    case "-outfile":
                        outfile = e.Args[++i];
                        break;
                }
            }

            MainWindow window = new MainWindow(infile, outfile);
            window.Show();
        }
    }
}
