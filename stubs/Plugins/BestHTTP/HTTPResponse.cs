// Stand-in for the BestHTTP plug-in: the reply of a request (status and body).
using System.Text;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
		}

		public int StatusCode { get; private set; }

		public bool IsSuccess
		{
			get { return StatusCode >= 200 && StatusCode < 300; }
		}

		public byte[] Data { get; private set; }

		public string DataAsText
		{
			get { return Encoding.UTF8.GetString(Data); }
		}

		public Texture2D DataAsTexture2D
		{
			get
			{
				Texture2D texture = new Texture2D(0, 0);
				texture.LoadImage(Data);
				return texture;
			}
		}
	}
}
