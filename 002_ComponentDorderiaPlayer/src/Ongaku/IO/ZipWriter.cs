/*
 * Builds a new zip archive on a stream, one entry per call, from bytes, text or a file on disk.
 * The archive is only completed by Dispose, and the stream stays open afterwards.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Ongaku.Data;

namespace Ongaku.IO
{
	public class ZipWriter : IZipWriter, IDisposable
	{
		private readonly ZipArchive archive;

		public ZipWriter(Stream stream)
		{
			archive = new ZipArchive(stream, ZipArchiveMode.Create, true);
		}

		public void AddBytes(String destinationPath, Byte[] data)
		{
			using (Stream stream = archive.CreateEntry(destinationPath).Open())
			{
				stream.Write(data, 0, data.Length);
			}
		}

		public void AddFile(String destinationPath, String sourcePath) => archive.CreateEntryFromFile(sourcePath, destinationPath);

		/// <summary>
		/// UTF8Encoding(false) writes the text without a byte-order mark.
		/// </summary>
		public void AddText(String destinationPath, String text) => AddBytes(destinationPath, new UTF8Encoding(false).GetBytes(text));

		public void Dispose() => archive.Dispose();
	}
}
