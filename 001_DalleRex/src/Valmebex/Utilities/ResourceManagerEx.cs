/*
 * A ResourceManager that passes every string it returns through
 * StringUtilities.ConvertLiteralToRegular. It also has static helpers that find images and icons
 * embedded as manifest resources by matching part of the resource name. In both helpers the first
 * match, in manifest order, wins.
 */
namespace Valmebex.Utilities {
	using System;
	using System.IO;
	using System.Reflection;
	using System.Resources;
	using System.Drawing;
	using System.Globalization;

	public class ResourceManagerEx : ResourceManager {
		public ResourceManagerEx(Type resourceSource) : base(resourceSource){
			
		}

		/// <summary>
		/// GetCallingAssembly here is the assembly that calls this constructor, so resources are
		/// looked up in the caller's assembly.
		/// </summary>
		public ResourceManagerEx(string baseName) : base(baseName, Assembly.GetCallingAssembly()) {
		}

		public ResourceManagerEx(string baseName, Assembly assembly) : base(baseName , assembly ) {
		}

		/// <summary>
		/// Any exception, whether from the lookup or from the conversion, makes the method return
		/// an empty string instead of throwing.
		/// </summary>
		public override string GetString(string name, System.Globalization.CultureInfo culture) {
			try {
				return StringUtilities.ConvertLiteralToRegular(base.GetString(name, culture));
			} catch  {
			}
		    return "";
		}

		public static Bitmap GetImage( string id ) {
			// Images come from the assembly that calls GetImage, and transparency is on by
			// default.
			Assembly myAssembly = Assembly.GetCallingAssembly() ;
			return GetImage(id,myAssembly,true);
		}	
	
		public static Bitmap GetImage( string id, bool transparent ) {
			Assembly myAssembly = Assembly.GetCallingAssembly() ;
			return GetImage(id,myAssembly,transparent);
		}	

		public static Bitmap GetImage( string id, Assembly target, bool MakeTransparent) {
			string[] Test = target.GetManifestResourceNames();
			string ext;
			string s;
			string z;
			int y;
			Bitmap bmp = null;
			foreach(string x in Test)
			{
				ext = Path.GetExtension(x).ToLower();
				if(ext==".bmp"||ext==".gif"||ext==".jpg"||ext==".jpeg"||ext==".png"||ext==".ico")
				{
					// The extension is removed and the last dot-separated segment is kept. For
					// example, "App.Images.Save.png" gives s="App.Images.Save" and z=".Save", so
					// an id of "Save" matches.
					s = x.Substring(0, x.Length - ext.Length);
					z = "";
					for(y=s.Length-1;y>0;y--)
					{
						if(s[y]=='.')
						{
							z = s.Substring(y);
							break;
						}
					}
					if((z.IndexOf(id))!=-1) //Restunred -1 if not foundr
					{
						bmp = (Bitmap)(Image.FromStream(target.GetManifestResourceStream(x)));
						if(ext!=".ico")
						{
							if(MakeTransparent)
							{
								// The colour of pixel (1,1) becomes transparent throughout the
								// image. Icons are returned unchanged.
								Color tColor = bmp.GetPixel(1,1);
								bmp.MakeTransparent(tColor);				
							}
						}
						break;
					}
				} 
			}
			// The result is null when no resource matches.
			return bmp;
		}

		public static Icon GetIcon(string id, Assembly target)
		{
			string[] Test = target.GetManifestResourceNames();
			string ext;
			Icon ico;
			foreach(string x in Test)
			{
				ext = Path.GetExtension(x).ToLower();
				if(ext == ".ico")
				{
					// Unlike GetImage, the id is searched for anywhere in the full resource name,
					// not only in its last segment.
					if((x.IndexOf(id))!=-1)
					{
						ico = new Icon(target.GetManifestResourceStream(x));
						return ico;
					}
				}
			}
			return null;
		}
	}
}
