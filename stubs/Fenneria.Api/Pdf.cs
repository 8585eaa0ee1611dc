// Stand-in for the Fenneria backend server: a minimal hand-written PDF (A4 pages of Helvetica text lines).
using System.Globalization;
using System.Text;

namespace Fenneria.Api;

/// <summary>One line of the document; long text is wrapped onto further lines with the same look.</summary>
public sealed record PdfLine(string Text, float Size = 10, bool Bold = false, int Indent = 0, float Space = 0);

public static class Pdf
{
    private const float Width = 595, Height = 842, Margin = 56, IndentStep = 14;

    /// <summary>The standard fonts' WinAnsi encoding is code page 1252; it carries the umlauts, ß, dashes and quotes.</summary>
    private static readonly Encoding WinAnsi = GetWinAnsi();

    private static Encoding GetWinAnsi()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        return Encoding.GetEncoding(1252, new EncoderReplacementFallback("?"), DecoderFallback.ReplacementFallback);
    }

    public static byte[] Write(IEnumerable<PdfLine> lines)
    {
        var pages = new List<StringBuilder>();
        StringBuilder? page = null;
        var y = 0f;
        foreach (var line in lines)
        {
            var first = true;
            foreach (var text in Wrap(line))
            {
                var step = line.Size * 1.35f + (first ? line.Space : 0);
                if (page is null || y - step < Margin)
                {
                    pages.Add(page = new StringBuilder());
                    y = Height - Margin + (first ? line.Space : 0);
                }
                y -= step;
                first = false;
                page.Append(Invariant($"BT /{(line.Bold ? "F2" : "F1")} {line.Size} Tf {Margin + line.Indent * IndentStep} {y:0.##} Td ({Escape(text)}) Tj ET\n"));
            }
        }
        if (pages.Count == 0) pages.Add(new StringBuilder());

        // The file is plain ASCII (non-ASCII bytes are octal escapes), so string lengths are byte offsets.
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        void Obj(string body) { offsets.Add(pdf.Length); pdf.Append(Invariant($"{offsets.Count} 0 obj\n{body}\nendobj\n")); }
        var kids = string.Join(" ", Enumerable.Range(0, pages.Count).Select(i => $"{5 + 2 * i} 0 R"));
        Obj("<< /Type /Catalog /Pages 2 0 R >>");
        Obj(Invariant($"<< /Type /Pages /Kids [{kids}] /Count {pages.Count} /MediaBox [0 0 {Width} {Height}] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> >>"));
        Obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
        Obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>");
        for (var i = 0; i < pages.Count; i++)
        {
            Obj(Invariant($"<< /Type /Page /Parent 2 0 R /Contents {6 + 2 * i} 0 R >>"));
            Obj(Invariant($"<< /Length {pages[i].Length} >>\nstream\n{pages[i]}endstream"));
        }
        var xref = pdf.Length;
        pdf.Append(Invariant($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n"));
        foreach (var offset in offsets) pdf.Append(Invariant($"{offset:D10} 00000 n \n"));
        pdf.Append(Invariant($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n"));
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    private static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);

    /// <summary>Breaks at spaces by an average Helvetica glyph width; a stand-in needs no exact metrics.</summary>
    private static IEnumerable<string> Wrap(PdfLine line)
    {
        var max = Math.Max(10, (int)((Width - 2 * Margin - line.Indent * IndentStep) / (line.Size * (line.Bold ? 0.58f : 0.53f))));
        var rest = line.Text.Trim();
        while (rest.Length > max)
        {
            var cut = rest.LastIndexOf(' ', max);
            if (cut <= 0) cut = max;
            yield return rest[..cut].TrimEnd();
            rest = rest[cut..].TrimStart();
        }
        yield return rest;
    }

    private static string Escape(string text)
    {
        var sb = new StringBuilder();
        foreach (var b in WinAnsi.GetBytes(text))
            sb.Append(b switch
            {
                (byte)'(' or (byte)')' or (byte)'\\' => "\\" + (char)b,
                < 32 or > 126 => "\\" + Convert.ToString(b, 8).PadLeft(3, '0'),
                _ => ((char)b).ToString()
            });
        return sb.ToString();
    }
}
