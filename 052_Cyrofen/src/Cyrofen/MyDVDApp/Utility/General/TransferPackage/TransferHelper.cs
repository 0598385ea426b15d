using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;


namespace Cyrofen.MyDVDApp.Utility.General.TransferPackage
{
    public static class TransferPackageHelper
    {
        /// <summary> 
        /// 功能：反序列化 
        /// </summary> 
        /// <param name="xmlFile">XML文件</param> 
        /// <returns>对象实例</returns> 
        public static T Deserialization<T>(string xmlFile)
        {
            if (System.IO.File.Exists(xmlFile))
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(xmlFile))
                {
                    System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(T));

                    try
                    {
                        return (T)x.Deserialize(sr);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            throw new FileNotFoundException("", xmlFile);
        }
    }

    //MyDVD.disctrans
    [Serializable]
    [XmlType("MyDVD")]
    public sealed class TitleTransfer
    {
        public TitleTransfer()
        {
            WaitForSelectNode = false;
        }

        [XmlElement("Project")]
        public ProjectNode Project
        {
            get;
            set;
        }

        /// <summary>
        /// The check is case-sensitive: only the exact string "true" counts as a new project, so
        /// "True" does not.
        /// </summary>
        public bool TransferToNewProject()
        {
            return Project != null && Project.IsNew == "true";
        }

        /// <summary>
        /// return full project file name (.prj) (excluding full path)
        /// Project.ProjectPath\Project.ProjectName
        /// Both ProjectName and ProjectPath of ProjectNode must be valid ( none empty)
        /// 
        /// Returned a valid value only when TransferToNewProject()==false
        /// 
        /// </summary>
        /// <returns></returns>
        public string ComposeFullProjectFileName()
        {
            System.Diagnostics.Debug.Assert(Project != null, "no project node"); // Project mustn't be null for most operation
            string fullProjectFile = string.Empty;
            if (!TransferToNewProject() && !string.IsNullOrEmpty(Project.ProjectName) && ! string.IsNullOrEmpty(Project.ProjectPath))
            {
                fullProjectFile = System.IO.Path.Combine(Project.ProjectPath, Project.ProjectName);
            }
            
            return fullProjectFile;
        }
        /// <summary>
        /// Gui software should set this vault as true when they are going to call transfer from Trancode TranferPackage
        /// after Trancode TranferPackage
        /// Mydvd must call TransferPackageFinishedCallback once transfer is finished, other wise the GUI will be hang
        /// 
        /// This method is initially to resolve the asynchronous problem
        /// which means there is deley for
        ///    GUI[show UI]-> Export to WMA -> "transcode WMA is finished" event -> call Mydvd's TransferPackage() -> Mydvd Load and Show Title
        ///    
        /// </summary>
        /// <remarks>
        /// none-serizlable, condition: TransferPackage started from MyDVD
        /// </remarks>
        public bool WaitForSelectNode
        {
            get;
            set;
        }
    }

    [XmlType("Project")]
    public sealed class ProjectNode
    {
        [XmlAttribute("name")]
        public string ProjectName
        {
            get;
            set;
        }

        [XmlAttribute("discFormat")]
        public string DiscFormat
        {
            get;
            set;
        }

        [XmlAttribute("path")]
        public string ProjectPath
        {
            get;
            set;
        }

        [XmlAttribute("isNew")]
        public string IsNew
        {
            get;
            set;
        }

        /// <summary>
        /// A missing Titles element leaves this list null, so callers must check for null before
        /// using it.
        /// </summary>
        [XmlArray("Titles")]
        [XmlArrayItem("Title")]
        public List<TitleNode> Titles
        {
            get;
            set;
        }
    }
}
