/*
 * Holds every ResourceContext both in a list and in a map keyed by ID, and fans calls out to each
 * of them: adding or removing a global source, collecting and resetting. PreCollect clears and
 * prepares each resource, then locks any source, in any resource, whose ID matches a resource's
 * locker model.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ResourcesContext : Context
{
		public List<ResourceContext> Resources;

	
		public override System.Guid ModelID ()
		{
				return System.Guid.Empty;
		}

		public ResourcesContext ()
		{
				idMap = new Dictionary<string, ResourceContext> ();
				Resources = new List<ResourceContext> ();
		}

		public void AddResourceContext (ResourceContext resContext)
		{
				Resources.Add (resContext);
				// Dictionary.Add throws on a repeated ID, so each resource ID must be unique.
				idMap.Add (resContext.ID, resContext);
				NotifySubscribers ();
		}

		public void AddGlobalSource (SourceContext source)
		{
				foreach (ResourceContext resContext in Resources) {
						resContext.AddSource (source);
				}
		}

		public void RemoveGlobalSource (SourceContext source)
		{
				foreach (ResourceContext resContext in Resources) {
						resContext.RemoveSource (source);
				}
		}

		public void CollectResources ()
		{
				foreach (ResourceContext resContext in Resources) {
						resContext.Collect ();
				}
		}

		public void PreCollect ()
		{
				List<Model> ResourceLocks = new List<Model> ();
				foreach (ResourceContext res in Resources) {
						res.ClearCache ();
						res.PreCollect ();
						if (res.ResourceLocker != null) ResourceLocks.Add (res.ResourceLocker);
				}
				// Lockers are gathered in a first pass, so locking happens only after every
				// resource has run PreCollect and had its cache cleared.
				for (int i = 0; i < ResourceLocks.Count; i++) {
						foreach (ResourceContext res in Resources) {
								SourceContext source = res.GetSourceById (ResourceLocks [i].ModelID);
								if (source != null) {
										source.Locked = true;
								}
						}
				}
		}
	
		public void ResetResources ()
		{
				foreach (ResourceContext resContext in Resources) {
						resContext.ResetSources ();
				}
		}

		Dictionary<string, ResourceContext> idMap;

		public ResourceContext this [string key] {
				get {
						// An unknown key returns null rather than throwing.
						if (idMap.ContainsKey (key))
								return idMap [key];
						else
								return null;
				}
		}


}
