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

    /// <summary>
    /// The registered user. The user file is written by the registration service, which is not part
    /// of the project, so no registered user is ever found here and the start-up registration check
    /// stays in force.
    /// </summary>
    public virtual bool GetUserFromLocal(out string user)
    {
        user = null;
        return false;
    }

    /// <summary>
    /// An id of this machine that stays the same from run to run: the hash of its name, in hex.
    /// </summary>
    public virtual void GetMachineID(out string machineID)
    {
        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
            machineID = BitConverter.ToString(hash).Replace("-", string.Empty);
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
