// Plain stand-in for the AvalonEdit package's text editor (not served here), with only the
// members that the project calls. It holds the text and draws nothing; the start shows the text
// in a WPF box through TextChanged. It derives from no WPF class, so Mono can load the commands
// that hold one.
using System;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor
    {
        public Document.TextDocument Document { get; } = new Document.TextDocument();

        public string Text
        {
            get => Document.Text;
            set => Document.Text = value;
        }

        public event EventHandler TextChanged
        {
            add => Document.TextChanged += value;
            remove => Document.TextChanged -= value;
        }

        public void ScrollTo(int line, int column)
        {
        }
    }
}

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        private string _text = string.Empty;

        public event EventHandler TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => _text.Length;

        public void Insert(int offset, string text)
        {
            Text = _text.Insert(offset, text);
        }

        /// <summary>
        /// Line and column of an offset, both 1-based.
        /// </summary>
        public TextLocation GetLocation(int offset)
        {
            string before = _text.Substring(0, offset);
            int line = before.Split('\n').Length;
            int lineStart = before.LastIndexOf('\n') + 1;
            return new TextLocation(line, offset - lineStart + 1);
        }
    }

    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }
}
