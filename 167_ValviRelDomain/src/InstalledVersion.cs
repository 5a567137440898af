/*
 * Holds one installed version as an entity graph. ApplicationId and Application tie it to its
 * owner, and one collection holds each kind of manifest content. Each collection starts as an
 * empty list, so a new version can be filled without null checks. Version is free text that the
 * SemanticVersion extension parses for ordering.
 */
using System;
using System.Collections.Generic;

namespace InTouch.Domain
{
    /// <summary>
    /// One version of an application known to this machine, with everything its manifest
    /// brought: files, fonts, prerequisites, related apps, resources, shortcuts and properties.
    /// </summary>
    public class InstalledVersion
    {
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        public virtual Application Application { get; set; }
        public string Version { get; set; }
        public string CommercialVersion { get; set; }
        public string SalesForceProductVersion { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Exe { get; set; }
        public string ExeArgs { get; set; }
        /// <summary>
        /// Compared against fixed sets of statuses to tell whether a version is installing, failed
        /// or waiting for a restart.
        /// </summary>
        public InstallationStatus Status { get; set; }
        /// <summary>
        /// Holds a value such as ApplicationTypes.Executable, stored as text.
        /// </summary>
        public string Type { get; set; }
        public virtual ICollection<FileLink> Files { get; set; } = new List<FileLink>();
        public virtual ICollection<FontLinkV2> FontsV2 { get; set; } = new List<FontLinkV2>();
        public virtual ICollection<PreRequisiteLink> PreRequisites { get; set; } = new List<PreRequisiteLink>();
        public virtual ICollection<RelatedAppRequisite> RelatedApps { get; set; } = new List<RelatedAppRequisite>();
        public virtual ICollection<ResourceLink> Resources { get; set; } = new List<ResourceLink>();
        public virtual ICollection<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();
        public virtual ICollection<Property> Properties { get; set; } = new List<Property>();
    }
}
