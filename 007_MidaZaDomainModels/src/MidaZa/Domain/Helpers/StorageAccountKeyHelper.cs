/*
 * Builds a colon-joined row key from the CNPJ, note number, series and product id; for example
 * ("123", 45, 1, 2) gives "123:45:1:2".
 */
namespace MidaZa.Domain.Helpers
{
	public static class StorageAccountKeyHelper
	{
		public static string GenerateRowKeyNfHub(string cnpj, long numeroNota, int serie, int idProduto)
		{
			return $"{cnpj}:{numeroNota}:{serie}:{idProduto}";
		}
	}
}
