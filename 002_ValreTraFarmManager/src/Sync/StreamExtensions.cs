/*
 * Reads a stream into an array sized from its Length, which needs a seekable stream.
 */
using System.IO;

namespace ValreTra.FarmManager.Sync
{
    public static class StreamExtensions
    {
        public static byte[] ReadAllBytes(this Stream s)
        {
            var length = s.Length;
            var buffer = new byte[length];
            int bytesToRead = (int)length;
            int offset = 0;
            // Read may return fewer bytes than asked, so the loop continues at offset until the
            // count is met or Read returns 0.
            while (bytesToRead > 0)
            {
                var l = s.Read(buffer, offset, bytesToRead);
                if (l <= 0) break;
                offset += l;
                bytesToRead -= l;
            }
            return buffer;
        }
    }
}
