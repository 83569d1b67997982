using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Session
{
	public interface IHelpState
	{
		HelpDocuments CurrentHelpDocument { get; set; }
		int CurrentHelpDocumentPage { get; set; }
	}
}
