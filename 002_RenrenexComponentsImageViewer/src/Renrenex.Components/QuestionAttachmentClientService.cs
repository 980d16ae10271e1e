/*
 * Fetches question attachments from "api/questionattachment" endpoints and caches their file bytes
 * in the browser's IndexedDB store "AttachmentData", keyed by SafeFileName. GetData(int) loads the
 * metadata through Get and passes it to GetData(attachment). That overload returns a cached record
 * if there is one; otherwise it picks a MIME type and calls GetOriginalFile, which downloads the
 * bytes, caches them and returns them. Create, Update, Delete and GetReportAttachments are HTTP
 * wrappers that write failures to the console and return null or nothing. A static OnLoadPage
 * event passes page numbers from LoadPage to every subscriber.
 */
using Renrenex.Components.StorageDocuments.Client;
using Renrenex.Shared;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using System.IO;
using System.Net.Http.Json;
using TG.Blazor.IndexedDB;

namespace Renrenex.Components;

public class QuestionAttachmentClientService
	: StorageDocumentClientService<Renrenex.Shared.QuestionAttachment>
{
	private HttpClient m_HttpClient;
	private IndexedDBManager m_IndexedDBManager;

	//--------------------[ EVENTS ]-------------------±
	#region[OnLoadPage]
	public static event EventHandler<int>? OnLoadPage;
	#endregion

	public QuestionAttachmentClientService(HttpClient httpClient, IndexedDBManager indexedDBManager, ILogger<QuestionAttachmentClientService> logger) : base(httpClient, indexedDBManager, logger)
	{
		this.m_HttpClient = httpClient;
		this.m_IndexedDBManager = indexedDBManager;
	}
	/// <summary>
	/// If Get returns null, the next call throws inside its own try block, so the result is null.
	/// </summary>
	public async Task<StorageDocumentData?> GetData(int attachmentId, int page = 1, bool thumb = false)
	{
		QuestionAttachment? l_QuestionAttachment = await this.Get(attachmentId);

		return await this.GetData(l_QuestionAttachment, page, thumb);
	}
	public async Task<StorageDocumentData?> GetData(QuestionAttachment? attachment, int page = 1, bool thumb = false)
	{
		try
		{
			// Uses the same key that GetOriginalFile writes under, so a file downloaded once is
			// served from the browser after that.
			var l_Data = (await this.m_IndexedDBManager.GetRecordById<string, StorageDocumentData>("AttachmentData", attachment.SafeFileName));

			// The cached record's Id is the file name, so it is replaced with the numeric
			// attachment Id, and Page takes the requested page; thumb is not read anywhere.
			if (l_Data != null) return new StorageDocumentData()
			{
				Id = attachment.Id.ToString(),
				Image = l_Data.Image,
				Mime = l_Data.Mime,
				Page = page
			};

			// Matching ignores case, so ".PNG" gives "image/png"; an unlisted extension such as
			// ".heic" keeps the "image/jpeg" default.
			String l_MIME_type = "image/jpeg";
			switch (attachment.Extention.ToLower())
			{
				case ".jpg":
				case ".jpeg":
					l_MIME_type = "image/jpeg";
					break;

				case ".png":
					l_MIME_type = "image/png";
					break;

				case ".bmp":
					l_MIME_type = "image/bmp";
					break;

				case ".webp":
					l_MIME_type = "image/webp";
					break;

				case ".ico":
					l_MIME_type = "image/vnd.microsoft.icon";
					break;

				case ".gif":
					l_MIME_type = "image/gif";
					break;

				case ".svg":
					l_MIME_type = "image/svg+xml";
					break;

				case ".tif":
				case ".tiff":
					l_MIME_type = "image/tiff";
					break;

				case ".pdf":
					l_MIME_type = "application/pdf";
					break;
			}

			// This downloads the file on a cache miss; if the download fails, a record is still
			// returned with a null Image.
			var l_Return_Bytes = await this.GetOriginalFile(attachment);

			var l_RetData = new StorageDocumentData()
			{
				Id = attachment.Id.ToString(),
				Image = l_Return_Bytes,
				Mime = l_MIME_type,
				Page = page
			};
			return l_RetData;
		}
		catch (Exception e)
		{
			Console.WriteLine($"Failed to get attachment: " + e.Message);
		}
		return null;
	}
	/// <summary>
	/// Divides the smaller by the larger value in each dimension and keeps the minimum, so the
	/// result is never above 1; for A 200x100 and B 100x100, width gives 0.5, height gives 1, and
	/// the result is 0.5.
	/// </summary>
	double GetScaleFactor(double widthA, double heightA, double widthB, double heightB)
	{
		double widthScale = 0;
		double heightScale = 0;

		if (widthA < widthB)
		{
			widthScale = widthA / widthB;
		}
		else
		{
			widthScale = widthB / widthA;
		}

		if (heightA < heightB)
		{
			heightScale = heightA / heightB;
		}
		else
		{
			heightScale = heightB / heightA;
		}

		return Math.Min(widthScale, heightScale);
	}
	async Task<byte[]?> GetOriginalFile(QuestionAttachment attachment)
	{
		try
		{
			var data = (await this.m_IndexedDBManager.GetRecordById<string, StorageDocumentData>("AttachmentData", attachment.SafeFileName));
			if (data != null)
				return data.Image;

			// The MIME type is worked out again here because it is stored with the cached bytes.
			String l_MIME_type = "image/jpeg";
			switch (attachment.Extention.ToLower())
			{
				case ".jpg":
				case ".jpeg":
					l_MIME_type = "image/jpeg";
					break;

				case ".png":
					l_MIME_type = "image/png";
					break;

				case ".bmp":
					l_MIME_type = "image/bmp";
					break;

				case ".webp":
					l_MIME_type = "image/webp";
					break;

				case ".ico":
					l_MIME_type = "image/vnd.microsoft.icon";
					break;

				case ".gif":
					l_MIME_type = "image/gif";
					break;

				case ".svg":
					l_MIME_type = "image/svg+xml";
					break;

				case ".tif":
				case ".tiff":
					l_MIME_type = "image/tiff";
					break;

				case ".pdf":
					l_MIME_type = "application/pdf";
					break;
			}

			// A non-success status makes EnsureSuccessStatusCode throw, and the catch turns that
			// into a null result.
			using (var l_Responce = await this.m_HttpClient.GetAsync($"api/questionattachment/getdata/{attachment.Id}"))
			using (var stream = await l_Responce.EnsureSuccessStatusCode().Content.ReadAsStreamAsync())
			{
				// The buffer is sized from the stream's Length and filled by a single ReadAsync;
				// if that read returns zero, nothing is cached and the method returns null.
				byte[] l_Return_Bytes = new byte[stream.Length];

				if ((await stream.ReadAsync(l_Return_Bytes)) != 0)
				{
					// Always stored with Page 1 and Id set to SafeFileName, which is the lookup
					// key used above.
					StoreRecord<StorageDocumentData> l_StoreRecord = new StoreRecord<StorageDocumentData>
					{
						Storename = "AttachmentData",
						Data = new StorageDocumentData
						{
							Id = attachment.SafeFileName,
							Image = l_Return_Bytes,
							Mime = l_MIME_type,
							Page = 1
						}
					};

					await this.m_IndexedDBManager.AddRecord(l_StoreRecord);

					return l_Return_Bytes;
				}
			}
		}
		catch (Exception e)
		{
			Console.WriteLine($"Failed to get attachment: " + e.Message);
		}
		return null;
	}
	private Stream GenerateThumbnail(Stream imageStream)
	{
		return new MemoryStream();
	}

	public async Task<QuestionAttachment> Create(QuestionAttachment attachment, int questionId)
	{
		try
		{
			// The timestamps and placeholder creator are set on the caller's object before it is
			// sent.
			attachment.Created = attachment.Modified = DateTime.UtcNow;
			attachment.CreatedBy = attachment.ModifiedBy = "<localsystem>";

			// Replace removes every occurrence of the extension text, so "photo.jpg" with ".jpg"
			// becomes "photo".
			attachment.Name = attachment.Name.Replace(attachment.Extention, "");

			var l_Result = await this.m_HttpClient.PutAsJsonAsync($"api/questionattachment/{questionId}", attachment);
			var l_ID = await l_Result.Content.ReadFromJsonAsync<QuestionAttachment>();
			if (l_ID != null)
			{
				// Copies the fields the server assigns back onto the caller's instance, so it
				// matches the returned object.
				attachment.Id = l_ID.Id;
				attachment.Modified = l_ID.Modified;
				attachment.ModifiedBy = l_ID.ModifiedBy;
				attachment.NumberOfPages = l_ID.NumberOfPages;
				attachment.SafeFileName = l_ID.SafeFileName;

				return l_ID;
			}
			else
				Console.WriteLine($"Failed to create attachment");
		}
		catch (Exception e)
		{
			Console.WriteLine($"Failed to create attachment: " + e.Message);
		}
		return null;
	}

	/// <summary>
	/// Returns null after logging if the request or the JSON parsing fails.
	/// </summary>
	public async Task<QuestionAttachment[]?> GetReportAttachments(int reportId)
	{
		try
		{
			return await this.m_HttpClient.GetFromJsonAsync<QuestionAttachment[]>($"api/questionattachment/report/{reportId}");
		}
		catch (Exception e)
		{
			Console.WriteLine($"\t\t----> Failed to load attachments[{reportId}]: {e.Message}");
		}
		return null;
	}

	public async Task<QuestionAttachment> Get(int attachmentId)
	{
		QuestionAttachment? l_Return = null;
		try
		{
			l_Return = await this.m_HttpClient.GetFromJsonAsync<QuestionAttachment>($"api/questionattachment/getbyid/{attachmentId}");
		}
		catch (Exception e)
		{
			Console.WriteLine($"Failed to get attachment: " + e.Message);
		}
		return l_Return;
	}

	/// <summary>
	/// Failures are only written to the console; the caller gets no result either way.
	/// </summary>
	public async Task Update(QuestionAttachment attachment)
	{
		try
		{
			var l_Result = await this.m_HttpClient.PutAsJsonAsync($"api/questionattachment/update", attachment);
			string l_Content = await l_Result.Content.ReadAsStringAsync();
		}
		catch (Exception e)
		{
			Console.WriteLine($"Failed to update attachment: " + e.Message);
		}
	}
	public async Task Delete(QuestionAttachment attachment)
	{
		try
		{
			// Deletion is sent as a PUT with no body to the delete route.
			var l_Result = await this.m_HttpClient.PutAsync($"api/questionattachment/delete/{attachment.Id}", null);
			string l_Content = await l_Result.Content.ReadAsStringAsync();

		}
		catch (Exception e)
		{
			Console.WriteLine($"Failed to get attachment: " + e.Message);
		}
	}

	/// <summary>
	/// Lets any code send a page number to the OnLoadPage subscribers without an instance of the
	/// service.
	/// </summary>
	public static void LoadPage(int pageNumber)
	{
		OnLoadPage?.Invoke(null, pageNumber);

	}
}
