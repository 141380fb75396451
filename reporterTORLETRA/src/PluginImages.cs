using System;
using System.Xml;
using System.IO;

//Change of v.3.8
using GarreNo;

namespace reporterTORLETRA
{
	#region PluginImages
	/// <summary>
	/// Looks up plugin image files by image id...
	/// </summary>
	public class PluginImages
	{
		//Revision: Code cleanUp - Made minor and major changes to make plugin code F-X compliant (v.3.7)
		private XmlDocument m_xmlDoc;
		/// <summary>
		/// Null when the settings file lacks the Images section or failed to load; GetImageFile
		/// then throws inside its try and returns the empty image path.
		/// </summary>
		private XmlNode m_nodeImages;
		private string m_sImagesFolder;

		public PluginImages(string sSettingsFilePath, string sImagesFolder)
		{
			// Load errors are only logged, so a PluginImages object is always created even when it
			// cannot resolve any image.
			try
			{
				//Reset variables
				m_xmlDoc = new XmlDocument();

				//load the settings file
				m_xmlDoc.Load(sSettingsFilePath);

				//Get the node
				m_nodeImages = m_xmlDoc.SelectSingleNode("PluginConfiguration/Configuration[@Section=\"Images\"]");

				//make sure it has a slash "\" at the end
				if (!sImagesFolder.EndsWith("\\"))
					m_sImagesFolder = sImagesFolder + "\\";
				else
					m_sImagesFolder = sImagesFolder;
			}
			catch (System.Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, e.Message);  
			}
		}


        public string GetImageFile(string sImageId)
        {
            try
            {
                // The id is placed inside the XPath in double quotes; an id containing a double
                // quote makes an invalid expression, which the catch turns into the empty image
                // path.
                string sXmlXpath = "image[@id=\"" + sImageId + "\"]";
                XmlNode nodeImage = m_nodeImages.SelectSingleNode(sXmlXpath);

                // Every failure path returns Config.EmptyImagePath rather than null, so callers
                // always receive a path string.
                if (nodeImage == null)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "ImageId <{0}> was not found!", sImageId);
                    return Config.EmptyImagePath;
                }

                //check if it's empty
                if (nodeImage.InnerText.Length == 0)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "ImageId <{0}> has an empty value!", sImageId);
                    return Config.EmptyImagePath;
                }

                string sImagepath = m_sImagesFolder + nodeImage.InnerText;

                //check if it exists
                if (File.Exists(sImagepath))
                    return sImagepath;

                LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Image filename of ImageId <{0}> does not exist!", sImageId);
                return Config.EmptyImagePath;

            }
            catch (System.Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, e.Message);  
                return Config.EmptyImagePath;
            }
        }

	}
	#endregion
}
