using System;

namespace TelvoNia
{
    /// <summary>
    /// Access level of the logged-in user; its name is sent to the web service.
    /// </summary>
    public enum MproUserAccessType
    {
        None,
        User,
        ProjectContribute,
        DirectReportManager,
        BusinessGroupManager,
        EnterpriseManager,
        Administrator
    }
}
