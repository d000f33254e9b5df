/*
 * Extends ShowOptions with a gamerSid property whose obsolete notice points callers to gamerSid on
 * ShowOptions.
 */
using UnityEngine;

namespace UnityEngine.Advertisements.Optional {
	public class ShowOptionsExtended : ShowOptions {
		[System.Obsolete ("Please use gamerSid on ShowOptions instead of ShowOptionsExtended")]
		public string gamerSid { get; set; }
	}
}
