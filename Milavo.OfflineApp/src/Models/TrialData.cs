/*
 * Holds a Guid and a name, with no behaviour of its own.
 */
using System;

namespace Milavo.OfflineApp.Models
{
    public class TrialData
	{
		public Guid Uid { get; set; }
		public string Name { get; set; }		
	}
}
