using System.Text.Json.Serialization;

namespace TalroVia.Models
{
	public class BaseMobileERPResponse<T>
	{

		/// <summary>
		/// Sonucun doğru olup olmadığını bildirir
		/// </summary>
		public bool Result { get; set; }

		/// <summary>
		/// Count is nullable, so a missing count can be told apart from zero.
		/// </summary>
		public int? Count { get; set; }

		/// <summary>
		/// İşlem sonucunda çıkan mesajlar
		/// </summary>
		public ResponseMessage[] Messages { get; set; }

		public T[] Data { get; set; }
	}



}
