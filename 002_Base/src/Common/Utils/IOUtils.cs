/*
 * Reads a UTF-8 text file as a list of lines or as just its first line. It also writes a list
 * back, one item per line.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace GameCommon.Utils {
	// テキストファイルを行単位で読み書きする
	public class IOUtils {
		public ArrayList GetLineString(string fileName) {
			ArrayList al = new ArrayList();
			using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8)) {
				string line;
				while ((line = sr.ReadLine()) != null) {
					al.Add(line);
				}
			}
			return al;
		}

		public string GetFirstLineString(string fileName) {
			using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8)) {
				// An empty file gives null here.
				return sr.ReadLine();
			}
		}

		public void WriteFile(string fileName, ArrayList al) {
			string dir = Path.GetDirectoryName(fileName);
			// A bare file name has an empty directory part, so nothing is created.
			if (dir != null && dir != "") {
				Directory.CreateDirectory(dir);
			}
			// The false argument overwrites an existing file, and the encoding writes no
			// byte-order mark.
			using (StreamWriter sw = new StreamWriter(fileName, false, new UTF8Encoding(false))) {
				foreach (object line in al) {
					sw.WriteLine(line);
				}
			}
		}
	}
}
