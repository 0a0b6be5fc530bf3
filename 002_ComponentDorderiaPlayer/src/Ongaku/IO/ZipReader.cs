/*
 * Reads a zip archive from a stream. It lists entry paths, tests whether a path exists, and reads
 * one entry whole as bytes or as text. A missing path makes GetEntry return null, so check with
 * Contains first. Dispose closes the archive and the stream with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Ongaku.Data;

namespace Ongaku.IO
{
	public class ZipReader : IZipReader, IDisposable
	{
		private readonly ZipArchive archive;

		public ZipReader(Stream stream)
		{
			archive = new ZipArchive(stream, ZipArchiveMode.Read);
		}

		public IEnumerable<String> FileNames => archive.Entries.Select(e => e.FullName);

		public Boolean Contains(String path) => archive.GetEntry(path) != null;

		public Byte[] GetBytes(String path)
		{
			using (Stream stream = archive.GetEntry(path).Open())
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		public String GetText(String path)
		{
			// StreamReader follows a byte-order mark if the entry has one, and otherwise reads the
			// entry as UTF-8.
			using (var reader = new StreamReader(archive.GetEntry(path).Open()))
			{
				return reader.ReadToEnd();
			}
		}

		public void Dispose() => archive.Dispose();
	}
}
