/*
 * Reads named entries of an archive, listing names and returning contents as bytes or text.
 */
using System;
using System.Collections.Generic;

namespace Ongaku.Data
{
	public interface IZipReader
	{
		IEnumerable<String> FileNames { get; }

		Boolean Contains(String path);

		Byte[] GetBytes(String path);

		String GetText(String path);
	}
}
