using System;
using Braveren.TaltaNia;

/// <summary>
/// Builds the per-product user data path under the common application data folder.
/// </summary>
internal class ForceRegistration : IForceRegistration
{
	public ForceRegistration()
	{
        m_localUserFileName = string.Empty;
	}

    public virtual void SetPNameAndPVer(string productName, string productVersion)
    {
		m_productName = productName;
		m_productVersion = productVersion;
        string commonAppDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        // Appends to the existing value, so a second call concatenates a second path onto the
        // first.
        m_localUserFileName += commonAppDataDir + @"\Cyrofen\StubFramework\" + m_productName + @"\" + m_productVersion + @"\userData.json";
    }

	public virtual string Description
	{
		get
		{
			return "ForceRegistration";
		}
	}

    private string GetLocalUserFileName()
    {
        return m_localUserFileName;
    }

    private string m_localUserFileName;
    private string m_productName;
    private string m_productVersion;
}
