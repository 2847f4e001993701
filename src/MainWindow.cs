/*
 * Writes each line of a delimited text file once per value in one chosen column, after optionally
 * expanding number ranges in that column. The constructor receives the paths and derives a default
 * output path. They go into the text boxes on load, and the file dialogs may replace them. The
 * execute handler reads every setting from the controls, streams input to output line by line and
 * reports the outcome in message boxes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using UniqueTable.Properties;

namespace UniqueTable
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private string infile;
        private string outfile;

        public MainWindow(string infile = "", string outfile = "")
        {
            InitializeComponent();

            Title = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
            labelCopyRight.Content = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;

            this.infile = infile;
            // An explicit output path wins. Otherwise a given input path plus ".utxt" is used,
            // e.g. data.txt gives data.txt.utxt.
            if (!String.IsNullOrEmpty(outfile))
            {
                this.outfile = outfile;
            }
            else
            {
                if (!String.IsNullOrEmpty(infile))
                {
                    this.outfile = infile + ".utxt";
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.textBoxInputFile.Text = infile;
            this.textBoxOutputFile.Text = outfile;
        }

        private void buttonInputFileSelect_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();

            openFileDlg.Filter = "Text File (*.txt)|*.txt|All File (*.*)|*.*";
            openFileDlg.Multiselect = false;
            openFileDlg.CheckFileExists = true;
            bool? result = openFileDlg.ShowDialog();
            if (result == true)
                this.textBoxInputFile.Text = openFileDlg.FileName;
        }

        private void buttonOutFileSelect_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();

            saveFileDlg.Filter = "Text File (*.txt)|*.txt|All File (*.*)|*.*";

            bool? result = saveFileDlg.ShowDialog();
            if (result == true)
                this.textBoxOutputFile.Text = saveFileDlg.FileName;
        }

        private void IsNumberic(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled when the typed text holds any non-digit stops that text from being
            // entered, so only digits can be typed.
            e.Handled = new Regex("[^\\d]+").IsMatch(e.Text);
        }

        private void buttonExecute_Click(object sender, RoutedEventArgs e)
        {
            string inputFile = this.textBoxInputFile.Text;
            string outputFile = this.textBoxOutputFile.Text;
            string columnSeparator = this.textBoxColumnSeparator.Text;
            if (!int.TryParse(this.textBoxUniqueColumnIndex.Text, out int uniqueColumnIndex))
            {
                MessageBox.Show("Please enter unique column index!", "Unique Table", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string uniqueValueSeparator = this.textBoxUniqueValueSeparator.Text;
            bool trimColumnValues = this.checkBoxTrimColumnValues.IsChecked.Value;
            // An empty or null pattern turns range expansion off. Otherwise it is a regex and a
            // letter code joined by '|'.
            string valueRangePattern = (string)this.comboBoxValueRangePattern.SelectedValue;

            if (String.IsNullOrEmpty(inputFile) || String.IsNullOrEmpty(outputFile))
            {
                MessageBox.Show("Please enter input file and output file!", "Unique Table", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                using (StreamReader sr = new StreamReader(inputFile, Encoding.Default))
                {
                    using (StreamWriter sw = new StreamWriter(outputFile, false, Encoding.Default))
                    {
                        string line;
                        long lineNo = 0;
                        while ((line = sr.ReadLine()) != null)
                        {
                            ++lineNo;
                            string[] columns = Regex.Split(line, columnSeparator);

                            // A line with too few columns stops the run at once. Lines already
                            // written stay in the output, and the success message is not shown.
                            if (uniqueColumnIndex >= columns.Length)
                            {
                                MessageBox.Show(String.Format("Invalid line#{0} format! UID({1}) vs NumberOfColumns({2})", lineNo, uniqueColumnIndex, columns.Length), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            // Example: with separator ',', column 1 and value separator ';', the
                            // line a,x;y,b yields the values x and y, and later the lines a,x,b
                            // and a,y,b.
                            List<string> uniqueValues = new List<string>(Regex.Split(columns[uniqueColumnIndex], uniqueValueSeparator));

                            if (!String.IsNullOrEmpty(valueRangePattern))
                            {
                                string[] pattern = valueRangePattern.Split('|');
                                // Each letter's position in the code names a capture group: T the
                                // text prefix, S the start number, E the end number. Group numbers
                                // are shifted by one because group 0 is the whole match.
                                int textIndex = pattern[1].IndexOf('T');
                                int startingIndex = pattern[1].IndexOf('S');
                                int endingIndex = pattern[1].IndexOf('E');
                                foreach (string item in uniqueValues.ToList())
                                {
                                    Match m = Regex.Match(item, pattern[0]);
                                    // An item is expanded only when the regex matches, has exactly
                                    // one group per letter and leaves no group empty. Any other
                                    // item is kept as it is.
                                    if (m.Success && m.Groups.Count == pattern[1].Length + 1)
                                    {
                                        if (!m.Groups.Cast<Group>().Any(g => String.IsNullOrEmpty(g.Value)))
                                        {
                                            string text = m.Groups[textIndex + 1].Value;
                                            int starting = int.Parse(m.Groups[startingIndex + 1].Value);
                                            int ending = int.Parse(m.Groups[endingIndex + 1].Value);

                                            List<string> list = new List<string>();
                                            // Example: regex ^(\D+)(\d+)-(\d+)$ with code TSE
                                            // turns A1-3 into A1, A2, A3. When the start exceeds
                                            // the end the list is empty, so the item disappears.
                                            for (int i = starting; i <= ending; ++i)
                                            {
                                                list.Add(text + i.ToString());
                                            }

                                            // IndexOf finds the first equal entry, and that entry
                                            // is replaced in place. A value occurring twice is
                                            // therefore expanded once per occurrence, keeping the
                                            // order.
                                            int itemIndex = uniqueValues.IndexOf(item);
                                            uniqueValues.RemoveAt(itemIndex);
                                            uniqueValues.InsertRange(itemIndex, list);
                                        }
                                    }
                                }
                            }

                            foreach (string uv in uniqueValues)
                            {
                                // The shared columns array is overwritten for each value, so every
                                // output line repeats the other columns unchanged.
                                columns[uniqueColumnIndex] = uv;

                                // Unescape turns the separator regex back into literal text for
                                // joining, e.g. \t becomes a tab. Trimming, when chosen, applies
                                // to every column, the unique value included.
                                sw.WriteLine(String.Join(Regex.Unescape(columnSeparator), trimColumnValues ? columns.Select(x => x.Trim()) : columns));
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                // The filter catches only I/O, access, argument and not-supported exceptions and
                // shows their message. Any other exception propagates past this handler.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            MessageBox.Show("Output file is saved", "Unique Table", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
