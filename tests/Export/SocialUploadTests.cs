using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using EVVOTRO;
using Xunit;

namespace Tests.Export
{
	/// <summary>
	/// The upload of an exported movie through the social service wrapper, called as the export
	/// view calls it: sign in, register the callback, upload, read the watch address. Needs the
	/// stand-in web service (stubs/CloudWebService).
	/// </summary>
	public class SocialUploadTests
	{
		[Theory]
		[InlineData(0)]
		[InlineData(3)]
		public void SignsInUploadsWithProgressAndAnswersTheWatchUrl(int cloudType)
		{
			byte[] content = new byte[300000];
			new Random(cloudType).NextBytes(content);
			string file = Path.Combine(Path.GetTempPath(), "SocialUpload" + Guid.NewGuid().ToString("N") + ".mp4");
			File.WriteAllBytes(file, content);
			SocialServiceWrapper service = new SocialServiceWrapper(cloudType);
			try
			{
				Assert.Equal(USS_RESPONSE.OK, service.checkAuthentication(IntPtr.Zero));
				Assert.StartsWith("user", service.getServiceUserName());
				List<USSUploadState> states = new List<USSUploadState>();
				ManualResetEventSlim ended = new ManualResetEventSlim();
				service.registerCallback(delegate(USSUploadState state, double progress)
				{
					states.Add(state);
					if (state == USSUploadState.USS_VIDEOUPLOAD_FINISH || state == USSUploadState.USS_VIDEOUPLOAD_ERROR)
					{
						ended.Set();
					}
				});

				Assert.Equal(USS_RESPONSE.OK, service.uploadVideo(file, "Holiday", "Created", "0", "tag", "0"));
				Assert.True(ended.Wait(20000));

				Assert.Equal(USSUploadState.USS_VIDEOUPLOAD_BEGIN, states[0]);
				Assert.Equal(USSUploadState.USS_VIDEOUPLOAD_UPLOADING, states[1]);
				Assert.Equal(USSUploadState.USS_VIDEOUPLOAD_FINISH, states[states.Count - 1]);
				string hash = BitConverter.ToString(SHA1.Create().ComputeHash(content)).Replace("-", "").ToLowerInvariant();
				// The stand-in's Vimeo video id is the content's SHA-1 modulo 10^9.
				long videoId = 0;
				foreach (char digit in hash)
				{
					videoId = (videoId * 16 + Convert.ToInt32(digit.ToString(), 16)) % 1000000000;
				}
				Assert.Equal(cloudType == 0 ? "http://www.youtube.com/watch?v=" + hash.Substring(0, 11) : "https://vimeo.com/" + videoId, service.getWatchURL());
			}
			finally
			{
				service.close();
				File.Delete(file);
			}
		}

		/// <summary>
		/// The stand-in service lists no Facebook: the sign-in answers as for a site out of reach,
		/// and an upload without a sign-in is refused with the error stage.
		/// </summary>
		[Fact]
		public void SiteTheServiceDoesNotServeRefusesTheSignIn()
		{
			SocialServiceWrapper service = new SocialServiceWrapper(1);
			List<USSUploadState> states = new List<USSUploadState>();
			service.registerCallback(delegate(USSUploadState state, double progress) { states.Add(state); });

			Assert.Equal(USS_RESPONSE.INVALID_NETWORK, service.checkAuthentication(IntPtr.Zero));
			Assert.Equal(USS_RESPONSE.NO_AUTH, service.uploadVideo("movie.mp4", "Holiday", "", "0", "", "0"));
			Assert.Equal(USSUploadState.USS_VIDEOUPLOAD_ERROR, Assert.Single(states));
			service.close();
		}
	}
}
