/*
 * Collects signature strokes as lists of points and converts them to and from one text string.
 * AddPoint adds points to the current stroke, and NewLine moves that stroke into Lines. ToString
 * writes a header holding height and width, then each finished stroke followed by '^'. The string
 * constructor reads that same layout back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MobileScan.Shared.Model;

namespace MobileScan.Shared.Helpers
{
    public class SignaturePointHelper
    {
        private const char LineSeparator = '^';
        public int sigHeight;
        public int sigWidth;
        /// <summary>
        /// Holds the stroke being drawn. Its points are not part of Lines, ToString or
        /// SignatureExists until NewLine is called.
        /// </summary>
        public List<SignaturePoints> Line;

        public SignaturePointHelper(int height, int width)
        {
            Initialize(height, width);
        }

        /// <summary>
        /// Creating this helper with a string creates the list of lines from the point of signature string
        /// </summary>
        /// <param name="signatureString"></param>
        public SignaturePointHelper(string signatureString)
        {
            List<string> lines = new List<string>(signatureString.Split(LineSeparator));
            // The header is the first '^' segment. Its X is taken as height and its Y as width,
            // which matches how ToString builds it from sigHeight and sigWidth.
            SignaturePoints sp = new SignaturePoints(lines[0].TrimEnd(';'));
            Initialize(sp.X, sp.Y);
            lines.RemoveAt(0);

            foreach (string line in lines)
            {
                List<string> points = new List<string>(line.Split(';'));
                foreach (string point in points)
                {
                    if (point != string.Empty)
                    {
                        Line.Add(new SignaturePoints(point));   
                    }
                }
                // A string ending in '^' leaves an empty last segment, which is skipped instead of
                // being added as an empty stroke.
                if (line != string.Empty)
                {
                    NewLine();
                }
            }
        }

        private void Initialize(int height, int width)
        {
            Lines = new List<List<SignaturePoints>>();
            Line = new List<SignaturePoints>();
            SetHeightWidth(height, width);
        }

        public void SetHeightWidth(int height, int width)
        {
            sigHeight = height;
            sigWidth = width;
        }

        public override string ToString()
        {
            // With no finished strokes the header is left out too, so an unsigned pad gives an
            // empty string.
            if (Lines.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            SignaturePoints sp = new SignaturePoints(sigHeight, sigWidth);
            sb.Append(sp + LineSeparator.ToString());
            foreach (List<SignaturePoints> line in Lines)
            {
                foreach (SignaturePoints point in line)
                {
                    sb.Append(point.ToString());
                }
                sb.Append(LineSeparator);
            }
            return sb.ToString();
        }

        public bool SignatureExists()
        {
            // Counts only finished strokes and needs more than 50 points in total, so exactly 50
            // returns false.
            return Lines.Sum(line => line.Count) > 50;
        }

        public List<List<SignaturePoints>> Lines { get; set; }
        public void AddPoint(int xCoord, int yCoord)
        {
            Line.Add(new SignaturePoints(xCoord, yCoord));
        }

        /// <summary>
        /// Moves the current line to the list of lines and starts a new line
        /// </summary>
        public void NewLine()
        {
            Lines.Add(Line);
            // A new list is created instead of clearing the old one, because Lines now holds the
            // old list.
            Line = new List<SignaturePoints>();
        }

        public void Clear()
        {
            // Keeps the current height and width and empties only the strokes.
            Lines.Clear();
            Line.Clear();
        }
    }
}
