/*
 * Loads fonts and images from embedded assembly resources and images from web URLs, caching both.
 * It also measures text for text and button widgets. GetStream is the shared lookup: it scans the
 * given assemblies in order and opens the first manifest resource whose name ends with the
 * requested file name. Fonts are loaded lazily on first access and images on first request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Widgets.Core;
using Widgets.Ext;

using static Widgets.Core.WidgetUtils;
using static Widgets.Ext.LayoutParamsUtils;

namespace CalroVio.NewPages;

/// <summary>
/// Normal and OpenSans400 return the same lazy font, as do Bold and OpenSans600, so each font is
/// read from its resource only once.
/// </summary>
public class ImageRepository{
	private readonly IImageFactory _imageFactory;
	public IFont Normal=>_openSans400.Value;
	public IFont Bold=>_openSans600.Value;
	private readonly Assembly[] _assemblies;
	private readonly Lazy<IFont> _openSans400;
	private readonly Lazy<IFont> _openSans600;
	public IFont OpenSans400=>_openSans400.Value;
	public IFont OpenSans600=>_openSans600.Value;

	private readonly Dictionary<string,IImage> _imageByUrlCache=new();
	private readonly Dictionary<string,IImage?> _resourceCache=new();

	public ImageRepository(IImageFactory imageFactory,params Assembly[] assemblies){
		_imageFactory=imageFactory;
		_assemblies=assemblies;

		_openSans400=LoadFont("OpenSans-Regular-400.ttf");
		_openSans600=LoadFont("OpenSans-SemiBold-600.ttf");
	}

	/// <summary>
	/// The stream is opened only when the Lazy value is first read, not in the constructor.
	/// </summary>
	private Lazy<IFont> LoadFont(string name)=>new(()=>{
		using var stream=GetStream(name);
		return _imageFactory.LoadFont(stream);
	});

	/// <summary>
	/// A missing resource is cached as null too, so later calls for the same name return null
	/// without scanning the assemblies again.
	/// </summary>
	public IImage? GetImage(string name){
		if(!_resourceCache.TryGetValue(name,out var image)){
			_resourceCache[name]=image=LoadImageOrNull(name);
		}

		return image;
	}

	public void Hug(TextWidget widget){
		var(width,height)=MeasureText(widget);
		widget.LayoutParams??=new LayoutParams();
		widget.LayoutParams.WithSize(width,height);
	}

	/// <summary>
	/// Falls back to the factory's default font when the widget has none, so the size matches how
	/// the text would render.
	/// </summary>
	public (float width,float height) MeasureText(TextWidget widget){
		var font=widget.Font??_imageFactory.GetDefaultFont();
		return font.MeasureText(widget.Text,widget.FontSize);
	}

	public (float width,float height) MeasureText(ButtonWidget widget){
		var font=widget.Font??_imageFactory.GetDefaultFont();
		return font.MeasureText(widget.Text,widget.FontSize);
	}

	public static readonly RgbaColor ColorBlueMain=0x52BEFFFF;

	private IImage? LoadImageOrNull(string name){
		using var stream=GetStream(name);
		if(stream==null)
			return null;
		return _imageFactory.FromStream(stream);
	}

	private Stream? GetStream(string name){
		foreach(var assembly in _assemblies){
			foreach(var resourceName in assembly.GetManifestResourceNames()){
				// Matching is by suffix, so a short name can match any resource that ends with it;
				// the first match in assembly order wins.
				if(resourceName.EndsWith(name)) return assembly.GetManifestResourceStream(resourceName);
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null for an empty URL, for a download or decode exception, or for an undecodable
	/// image. Only successful images go into the URL cache, so failed URLs are requested again on
	/// the next call.
	/// </summary>
	public async Task<IImage?> LoadImageAsync(string url){
		if(string.IsNullOrEmpty(url)) return null;
		{
			if(_imageByUrlCache.TryGetValue(url,out var image)) return image;
		}

		try{
			using var webClient=new WebClient();
			var data=await webClient.DownloadDataTaskAsync(url);
			var image=_imageFactory.FromStream(new MemoryStream(data));
			if(image==null) return null;

			_imageByUrlCache[url]=image;

			return image;
		} catch{
			return null;
		}
	}
}
