/*
 * Colours C source in a RichTextBox in three passes: fixed C keywords in blue, comments in green,
 * and then API keywords in dark magenta. The API keywords are read from an XML file when the
 * object is built. If that read fails, the list stays null and the last pass is skipped. Later
 * passes repaint earlier ones, so keywords inside comments turn green, while API names inside
 * comments stay magenta. The user's selection is saved at the start and put back at the end.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;


namespace PrivoMex
{
	public class SyntaxHighlighter
	{		
		private string[] api_keywords;

		private string[] keywords = { "int", "char", "long", "unsigned", "float", "void", "double", "for", "while", "do", "if", 
										"else", "switch", "case", "break" };

		public SyntaxHighlighter()
		{
			int i;
			api_keywords = null;
			XML.APIkeywords api_keys = new XML.APIkeywords();
			try
			{
				api_keys.ReadXml((Configuration.Path + "devices\\APIkeywords.xml"));
				api_keywords = new string[api_keys.APIkeyword.Count];
				i = 0;
				foreach (XML.APIkeywords.APIkeywordRow k in api_keys.APIkeyword)
				{
					api_keywords[i++] = k.APIkeyword_Text;
				}
			}
			catch(Exception)
			{
			}
		}
		public void highlight(ref RichTextBox t)
		{
			string data=t.Text;
			// Turns CRLF pairs into single newlines so that string indexes line up with the
			// control's character positions.
			data=data.Replace("\r\n","\n");
			
	
			int rec_start_index;
			int start_index = t.SelectionStart;
			// Despite its name, this holds the selection length.
			int start_line = t.SelectionLength;
			int i;
			
		
			
			foreach(string keyword in keywords)
			{
				rec_start_index = 0;
				// Text shorter than two characters skips the pass entirely.
				while(rec_start_index < (data.Length - 1))
				{
					i = data.IndexOf(keyword,rec_start_index); // search next keyword.
					// Only the character right after a match is tested. A match that ends the text
					// leaves this loop as it is and is coloured.
					while(i >= 0 && i + keyword.Length < data.Length) 
					// check search keyword include other keyword or not.For example:	"unsigned_num" - is not correct keyword.
					{
						if((data[i + keyword.Length] <= 'z' && data[i + keyword.Length] >= 'a') ||
						   (data[i + keyword.Length] <= 'Z' && data[i + keyword.Length] >= 'A') ||
						   (data[i + keyword.Length] <= '9' && data[i + keyword.Length] >= '0'))
						{
							i = data.IndexOf(keyword,i + 1);
						}
						else
							break;
					}
					if(i < 0) 
					// check reach end of search or not.
					{
						break;
					}

					t.Select(i,keyword.Length);
					t.SelectionColor = Color.Blue;
					rec_start_index = i + keyword.Length;
				}
			}

			rec_start_index = 0;
			int index;
			

			while(rec_start_index < (data.Length - 1))
			{
				int slash_flag = data.IndexOf("//",rec_start_index);
				int star_flag = data.IndexOf("/*",rec_start_index);
				if(star_flag >= 0 && (slash_flag < 0 || slash_flag > star_flag))
				{	
					int end_comment = data.IndexOf("*/",star_flag);
					// An unclosed block comment ends the comment pass.
					if(end_comment < 0)
						break;
					t.Select(star_flag,end_comment + 2 - star_flag);
					t.SelectionColor = Color.Green;
					rec_start_index = end_comment + 2;

				}
				else
				{
					if(slash_flag < 0)
						break;
					int end_line = data.IndexOf('\n',slash_flag);
					// A line comment on the last line with no newline after it is left uncoloured.
					if(end_line < 0)
						break;
					t.Select(slash_flag,end_line + 1 - slash_flag);
					t.SelectionColor = Color.Green;
					rec_start_index = end_line + 1;
				}
			}
			
			if(api_keywords != null)
			{
				foreach(string keyword in api_keywords)
				{
					rec_start_index = 0;
					while(rec_start_index < (data.Length - 1))
					{
						i = data.IndexOf(keyword,rec_start_index); 
						while(i >= 0 && i + keyword.Length < data.Length) 
						{
							if((data[i + keyword.Length] <= 'z' && data[i + keyword.Length] >= 'a') ||
								(data[i + keyword.Length] <= 'Z' && data[i + keyword.Length] >= 'A') ||
								(data[i + keyword.Length] <= '9' && data[i + keyword.Length] >= '0'))
							{
								i = data.IndexOf(keyword,i + 1);
							}
							else
								break;
						}
						if(i < 0) 
							break;
						
						t.Select(i,keyword.Length);
						t.SelectionColor = Color.DarkMagenta;
						rec_start_index = i + keyword.Length;
					}
				}
			}

			// Puts back the selection saved before colouring.
			if(start_index >= 0 && start_line >= 0)
			{
				t.Select(start_index,start_line);
			}
			else
				t.Select(0,0);
				
		}
	}
}
