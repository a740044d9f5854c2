using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BrivaTia {
	
	/// <summary>
	/// Reads a keyword text file line by line (as the host's edge files). Each line is split into
	/// whitespace-separated tokens, counted from 1. A file that cannot be read has no lines.
	/// </summary>
	public class KeywordFileReader {
		
		private readonly string[] lines;
		
		private int nextLine;
		
		private Line currentLine = new Line(string.Empty);
		
		public KeywordFileReader(string fileName) {
			string[] read;
			try {
				read = File.ReadAllLines(fileName);
			}
			catch (IOException) {
				read = new string[0];
			}
			catch (UnauthorizedAccessException) {
				read = new string[0];
			}
			catch (ArgumentException) {
				read = new string[0];
			}
			catch (NotSupportedException) {
				read = new string[0];
			}
			this.lines = read;
		}
		
		/// <summary>
		/// The line read last; an empty line before the first read.
		/// </summary>
		public Line CurrentLine {
			get {
				return this.currentLine;
			}
		}
		
		/// <summary>
		/// Reads the next line and makes it the current line; false at the end of the file.
		/// </summary>
		public bool ReadLine(out string text) {
			if (this.nextLine >= this.lines.Length) {
				text = null;
				return false;
			}
			text = this.lines[this.nextLine++];
			this.currentLine = new Line(text);
			return true;
		}
		
		/// <summary>
		/// Reads on to the next line whose first token is the keyword (case is ignored), makes it
		/// the current line and returns its token at tokenIndex. False when no further line
		/// starts with the keyword.
		/// </summary>
		public bool FindKeyword(string keyword, int tokenIndex, out string value) {
			string text;
			while (this.ReadLine(out text)) {
				if (string.Equals(this.currentLine.GetText(1), keyword, StringComparison.OrdinalIgnoreCase)) {
					value = this.currentLine.GetText(tokenIndex);
					return true;
				}
			}
			value = null;
			return false;
		}
		
		/// <summary>
		/// One line split into whitespace-separated tokens.
		/// </summary>
		public class Line {
			
			private readonly string[] tokens;
			
			public Line(string text) {
				this.tokens = text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			}
			
			public int GetTokenCount() {
				return this.tokens.Length;
			}
			
			/// <summary>
			/// The token at the 1-based index, or an empty string past the end of the line.
			/// </summary>
			public string GetText(int index) {
				if (index < 1 || index > this.tokens.Length)
					return string.Empty;
				return this.tokens[index - 1];
			}
			
			/// <summary>
			/// The token at the 1-based index as a number (invariant culture), or NaN when it is
			/// missing or not a number.
			/// </summary>
			public double GetNumber(int index) {
				double number;
				if (double.TryParse(this.GetText(index), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					return number;
				return double.NaN;
			}
		}
	}
}
