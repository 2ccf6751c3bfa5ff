/*
 * Builds a PDF whose pages each show one picture. AddPage stores each page's size and RGB pixels.
 * Save then writes, in order, a catalog, a page tree and three objects per page: the page, a
 * content stream that scales the picture to fill the page, and a deflated image. Writer counts the
 * bytes written so Save can record where each object starts, for the cross-reference table. With a
 * password, Save derives the /O and /U values and a five-byte file key, and WriteStream encrypts
 * each stream with a key made from that file key and the object's number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace ValreTra.FarmManager.Printing
{
    /// <summary>
    /// A PDF file whose pages are each one picture, optionally opened only with a password (the standard security
    /// handler, revision 2: 40-bit RC4).
    /// </summary>
    public class PdfFile
    {
        /// <summary>
        /// The padding string the standard security handler pads passwords with.
        /// </summary>
        private static readonly byte[] PasswordPadding =
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        /// <summary>
        /// Every permission granted to whoever opens the file.
        /// </summary>
        private const int Permissions = -4;

        /// <summary>
        /// List order is page order; page i gets object numbers 3 + 3i, 4 + 3i and 5 + 3i.
        /// </summary>
        private readonly List<Page> pages = new List<Page>();

        public int PageCount => pages.Count;

        /// <summary>
        /// Adds a page of the given size in points (1/72 inch) filled by a picture of 8-bit RGB pixels, row by row
        /// from the top.
        /// </summary>
        public void AddPage(double width, double height, int pixelWidth, int pixelHeight, byte[] rgb)
        {
            // Three bytes per pixel, so a 2 x 2 picture must hold exactly 12 bytes.
            if (rgb.Length != pixelWidth * pixelHeight * 3)
                throw new ArgumentException("The picture must hold three bytes for each pixel.", nameof(rgb));

            pages.Add(new Page { Width = width, Height = height, PixelWidth = pixelWidth, PixelHeight = pixelHeight, Rgb = rgb });
        }

        /// <summary>
        /// Writes the file; with a password that isn't empty, the file opens only with it.
        /// </summary>
        public void Save(Stream stream, string password)
        {
            var writer = new Writer(stream);
            // A fresh random ID on every save, so the same password gives a different file key
            // each time; the ID goes into the file key hash and, twice, into the trailer.
            var id = Guid.NewGuid().ToByteArray();
            var encrypt = !string.IsNullOrEmpty(password);
            byte[] key = null, owner = null, user = null;
            if (encrypt)
            {
                // The given password serves as both the owner and the user password.
                owner = OwnerValue(password, password);
                key = FileKey(password, owner, id);
                // For revision 2, /U is the padding string encrypted with the file key; a reader
                // checks a password by repeating this.
                user = Rc4(key, PasswordPadding);
            }

            // Numbering is 1 catalog, 2 page tree, three per page, then the encryption dictionary
            // last. For example, 2 pages with a password give 2 + 6 + 1 = 9 objects, and object 9
            // is the encryption dictionary. Offsets are indexed by object number, so slot 0 stays
            // unused.
            var objectCount = 2 + pages.Count * 3 + (encrypt ? 1 : 0);
            var offsets = new long[objectCount + 1];

            // The second line's characters above 127 come out as single high bytes and mark the
            // file as binary.
            writer.Write("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");

            offsets[1] = writer.Position;
            writer.Write("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");

            offsets[2] = writer.Position;
            var kids = new StringBuilder();
            // Each kid is a page's first object: 3, 6, 9 and so on.
            for (var i = 0; i < pages.Count; i++)
                kids.Append(3 + i * 3).Append(" 0 R ");
            writer.Write($"2 0 obj\n<< /Type /Pages /Kids [ {kids}] /Count {pages.Count} >>\nendobj\n");

            for (var i = 0; i < pages.Count; i++)
            {
                var page = pages[i];
                var pageNumber = 3 + i * 3;
                var contentNumber = pageNumber + 1;
                var imageNumber = pageNumber + 2;

                offsets[pageNumber] = writer.Position;
                writer.Write($"{pageNumber} 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {Number(page.Width)} {Number(page.Height)}] " +
                             $"/Resources << /XObject << /Im0 {imageNumber} 0 R >> >> /Contents {contentNumber} 0 R >>\nendobj\n");

                // The cm operator scales the image's unit square to the full page; q and Q save
                // and restore the graphics state around it.
                var content = Encoding.ASCII.GetBytes($"q {Number(page.Width)} 0 0 {Number(page.Height)} 0 0 cm /Im0 Do Q");
                offsets[contentNumber] = writer.Position;
                // An empty dictionary string leaves only /Length in the stream dictionary.
                WriteStream(writer, contentNumber, "", content, key);

                offsets[imageNumber] = writer.Position;
                WriteStream(writer, imageNumber,
                    $"/Type /XObject /Subtype /Image /Width {page.PixelWidth} /Height {page.PixelHeight} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /FlateDecode ",
                    Deflate(page.Rgb), key);
            }

            var encryptNumber = objectCount;
            if (encrypt)
            {
                offsets[encryptNumber] = writer.Position;
                writer.Write($"{encryptNumber} 0 obj\n<< /Filter /Standard /V 1 /R 2 /O <{Hex(owner)}> /U <{Hex(user)}> /P {Permissions} >>\nendobj\n");
            }

            var xref = writer.Position;
            // The subsection starts at object 0, the head of the free list. Each entry line is
            // exactly 20 bytes, ten offset digits included.
            writer.Write($"xref\n0 {objectCount + 1}\n0000000000 65535 f \n");
            for (var i = 1; i <= objectCount; i++)
                writer.Write(offsets[i].ToString("0000000000", CultureInfo.InvariantCulture) + " 00000 n \n");

            // startxref gives the byte offset of the xref keyword taken above.
            writer.Write($"trailer\n<< /Size {objectCount + 1} /Root 1 0 R /ID [<{Hex(id)}> <{Hex(id)}>]" +
                         (encrypt ? $" /Encrypt {encryptNumber} 0 R" : "") + $" >>\nstartxref\n{xref}\n%%EOF\n");
        }

        private static void WriteStream(Writer writer, int number, string dictionary, byte[] data, byte[] fileKey)
        {
            // /Length is written after encryption; RC4 output has the same length as its input.
            if (fileKey != null)
                data = Rc4(ObjectKey(fileKey, number), data);

            writer.Write($"{number} 0 obj\n<< {dictionary}/Length {data.Length} >>\nstream\n");
            writer.Write(data);
            writer.Write("\nendstream\nendobj\n");
        }

        /// <summary>
        /// The /O entry: the padded user password encrypted with a key made from the owner password.
        /// </summary>
        private static byte[] OwnerValue(string ownerPassword, string userPassword)
        {
            byte[] hash;
            using (var md5 = MD5.Create())
                hash = md5.ComputeHash(Pad(ownerPassword));
            // Forty bits: the first five bytes of the hash.
            var key = new byte[5];
            Array.Copy(hash, key, 5);
            return Rc4(key, Pad(userPassword));
        }

        /// <summary>
        /// The key the file's streams are encrypted with (40 bits).
        /// </summary>
        private static byte[] FileKey(string userPassword, byte[] owner, byte[] id)
        {
            var input = new List<byte>(Pad(userPassword));
            input.AddRange(owner);
            // BitConverter writes the bytes in the machine's order, which is low byte first on
            // little-endian platforms.
            input.AddRange(BitConverter.GetBytes(Permissions));
            input.AddRange(id);
            byte[] hash;
            using (var md5 = MD5.Create())
                hash = md5.ComputeHash(input.ToArray());
            var key = new byte[5];
            Array.Copy(hash, key, 5);
            return key;
        }

        /// <summary>
        /// The key of one object: the file key with the object number and generation 0, hashed.
        /// </summary>
        private static byte[] ObjectKey(byte[] fileKey, int number)
        {
            // The object number's low three bytes follow the file key; the last two bytes, the
            // generation, stay zero from the new array.
            var input = new byte[fileKey.Length + 5];
            Array.Copy(fileKey, input, fileKey.Length);
            input[fileKey.Length] = (byte)number;
            input[fileKey.Length + 1] = (byte)(number >> 8);
            input[fileKey.Length + 2] = (byte)(number >> 16);
            byte[] hash;
            using (var md5 = MD5.Create())
                hash = md5.ComputeHash(input);
            // A five-byte file key gives a 10-byte object key; longer file keys cap at 16.
            var key = new byte[Math.Min(fileKey.Length + 5, 16)];
            Array.Copy(hash, key, key.Length);
            return key;
        }

        /// <summary>
        /// The password's first 32 bytes, made up to 32 from the padding string.
        /// </summary>
        private static byte[] Pad(string password)
        {
            // Latin-1 maps each character to one byte, and null counts as empty. "abc", for
            // instance, gives 3 bytes followed by the first 29 bytes of the padding.
            var bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(password ?? string.Empty);
            var padded = new byte[32];
            var length = Math.Min(bytes.Length, 32);
            Array.Copy(bytes, padded, length);
            Array.Copy(PasswordPadding, 0, padded, length, 32 - length);
            return padded;
        }

        private static byte[] Rc4(byte[] key, byte[] data)
        {
            // Key schedule: s starts as the identity permutation and is shuffled by the key bytes,
            // which repeat when the key is shorter than 256.
            var s = new byte[256];
            for (var i = 0; i < 256; i++)
                s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                var t = s[i]; s[i] = s[j]; s[j] = t;
            }

            var output = new byte[data.Length];
            // Each output byte is the input byte XORed with the keystream, so the same call also
            // decrypts.
            for (int k = 0, i = 0, j = 0; k < data.Length; k++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                var t = s[i]; s[i] = s[j]; s[j] = t;
                output[k] = (byte)(data[k] ^ s[(s[i] + s[j]) & 0xFF]);
            }

            return output;
        }

        /// <summary>
        /// zlib data (what /FlateDecode reads): a header, the deflated bytes and the Adler-32 checksum.
        /// </summary>
        private static byte[] Deflate(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // The zlib header: deflate with a 32K window. Read as one 16-bit number, the two
                // bytes are a multiple of 31, as zlib checks.
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                // leaveOpen keeps output usable after the deflate stream is disposed; disposing it
                // flushes the final block before the checksum is appended.
                using (var deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
                    deflate.Write(data, 0, data.Length);

                // Adler-32 is taken over the uncompressed bytes, modulo 65521, and written
                // big-endian after the deflated data.
                uint a = 1, b = 0;
                foreach (var d in data)
                {
                    a = (a + d) % 65521;
                    b = (b + a) % 65521;
                }

                var adler = (b << 16) | a;
                output.WriteByte((byte)(adler >> 24));
                output.WriteByte((byte)(adler >> 16));
                output.WriteByte((byte)(adler >> 8));
                output.WriteByte((byte)adler);
                return output.ToArray();
            }
        }

        private static string Hex(byte[] bytes)
        {
            var text = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
                text.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            return text.ToString();
        }

        private static string Number(double value)
        {
            // Up to two decimals with a dot whatever the culture; 595.276 becomes "595.28" and 842
            // stays "842".
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private class Page
        {
            public double Width;
            public double Height;
            public int PixelWidth;
            public int PixelHeight;
            public byte[] Rgb;
        }

        /// <summary>
        /// Writes text as Latin-1 bytes and keeps the position for the cross-reference table.
        /// </summary>
        private class Writer
        {
            private readonly Stream stream;

            public Writer(Stream stream)
            {
                this.stream = stream;
            }

            /// <summary>
            /// Counts the bytes written through this writer, so the offsets are right only if the
            /// file starts where the stream was when the writer was made.
            /// </summary>
            public long Position { get; private set; }

            public void Write(string text)
            {
                // Latin-1 maps characters 0 to 255 one to one onto bytes, which keeps the byte
                // count equal to the character count.
                Write(Encoding.GetEncoding("ISO-8859-1").GetBytes(text));
            }

            public void Write(byte[] bytes)
            {
                stream.Write(bytes, 0, bytes.Length);
                Position += bytes.Length;
            }
        }
    }
}
