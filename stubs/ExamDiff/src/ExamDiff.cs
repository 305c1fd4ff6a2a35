/*
 * Stand-in for ExamDiff.exe, the outside Windows text diff program that the editor's text
 * diff (EvriDex.ToolsDiffTxt) starts from the program's folder as
 *     ExamDiff.exe "first file" "second file"
 * It compares the two files line by line (longest common subsequence) and shows, in a
 * window, the lines that differ: "<" lines only in the first file, ">" lines only in the
 * second, each with its line number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ExamDiff
{
	public class ExamDiff
	{
		[STAThread]
		static int Main( String[] args )
		{
			if( args.Length != 2 )
			{
				MessageBox.Show( "usage: ExamDiff.exe first-file second-file", "ExamDiff" );
				return 1;
			}

			String text;
			try
			{
				text = String.Join( Environment.NewLine, DiffLines( File.ReadAllLines( args[0] ), File.ReadAllLines( args[1] ) ).ToArray() );
			}
			catch( Exception e )
			{
				MessageBox.Show( e.Message, "ExamDiff" );
				return 1;
			}
			if( text == "" )
			{
				text = "The files are identical.";
			}

			Form form = new Form();
			form.Text = "ExamDiff: " + Path.GetFileName( args[0] ) + " vs. " + Path.GetFileName( args[1] );
			form.Size = new Size( 900, 600 );
			TextBox box = new TextBox();
			box.Multiline = true;
			box.ReadOnly = true;
			box.ScrollBars = ScrollBars.Both;
			box.WordWrap = false;
			box.Dock = DockStyle.Fill;
			box.Font = new Font( FontFamily.GenericMonospace, 9F );
			box.Text = "< " + args[0] + Environment.NewLine + "> " + args[1] + Environment.NewLine + Environment.NewLine + text;
			form.Controls.Add( box );
			form.Shown += delegate { box.Select( 0, 0 ); };
			Application.Run( form );
			return 0;
		}

		/// <summary>
		/// The lines that differ: "number < line" for a line only in a, "number > line" for
		/// a line only in b, in file order.
		/// </summary>
		public static List<String> DiffLines( String[] a, String[] b )
		{
			// common[i, j]: length of the longest common subsequence of a[i..] and b[j..]
			int[,] common = new int[a.Length + 1, b.Length + 1];
			for( int i = a.Length - 1; i >= 0; i-- )
			{
				for( int j = b.Length - 1; j >= 0; j-- )
				{
					common[i, j] = ( a[i] == b[j] ) ? common[i + 1, j + 1] + 1 : Math.Max( common[i + 1, j], common[i, j + 1] );
				}
			}

			List<String> lines = new List<String>();
			int x = 0, y = 0;
			while( x < a.Length || y < b.Length )
			{
				if( x < a.Length && y < b.Length && a[x] == b[y] )
				{
					x++;
					y++;
				}
				else if( y == b.Length || ( x < a.Length && common[x + 1, y] >= common[x, y + 1] ) )
				{
					lines.Add( String.Format( "{0,5} < {1}", x + 1, a[x] ) );
					x++;
				}
				else
				{
					lines.Add( String.Format( "{0,5} > {1}", y + 1, b[y] ) );
					y++;
				}
			}
			return lines;
		}
	}
}
