/*
 * Links a numeric IdStatusNfse, non-nullable and 0 by default, to an optional status code and
 * description.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.StorageManager
{
	[ExcludeFromCodeCoverage]
	public class StatusNfseEntity
	{
		public System.String? CodStatus { get; set; }

		public System.String? DescrStatus { get; set; }

		public System.Int64 IdStatusNfse { get; set; }
	}
}
