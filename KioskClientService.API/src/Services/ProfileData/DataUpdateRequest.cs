/*
 * Describes a batch update request for one kiosk's data table, listing record ids with their
 * hashes; the constructor stamps the creation time.
 */
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProfileData
{
	public class DataUpdateRequest
	{
		public DataUpdateRequest()
		{
			// Uses local machine time rather than UTC; a caller that sets CreatedDateTime
			// afterwards overrides it.
			CreatedDateTime = DateTime.Now;
		}

		public Guid RequestId { get; set; }

		public UpdateDataTable TableName { get; set; }

		public long KioskId { get; set; }

		public DateTime CreatedDateTime { get; set; }

		public DataUpdateRequestType RequestType { get; set; }

		public List<RecordRequest> RecordRequests { get; set; }

		public string Query { get; set; }

		public FileTypeEnum? FileType { get; set; }
	}

	public class RecordRequest
	{
		public long Id { get; set; }

		public string Hash { get; set; }
	}
}
