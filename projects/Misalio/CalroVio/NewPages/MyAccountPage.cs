/*
 * Builds the account page and handles its actions. MyAccountPageController owns a
 * MyAccountPageWidget and is its Listener, so taps on menu rows call back into the controller.
 * RunAsync stores the ProfileTabState, fills the page, and then waits until an action completes
 * that state with a navigation result. The widget keeps a fixed list of menu rows, each with a
 * visibility condition, and rebuilds its layout whenever IsSignedIn changes. Most conditions
 * depend on IsSignedIn, and the Delete row also needs IsDeleteAccountAvailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Misalio;
using Misalio.Model;
using Services;
using static Misalio.Storyboards.MainStoryboardTemplate2;
using System.Threading.Tasks;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages;

class MyAccountPageController:DefaultPageControllerBase{
	private readonly TorlaToContainer? _servicesContainer;
	private readonly SessionManager _sessionManager;
	private readonly TrackerComponent? _tracker;
	private readonly MyAccountPageWidget _page;

	public override DefaultPageWidgetBase Page=>_page;

	public MyAccountPageController(TorlaToContainer? servicesContainer,SessionManager sessionManager,TrackerComponent? tracker){
		_servicesContainer=servicesContainer;
		_sessionManager=sessionManager;
		_tracker=tracker;

		// The Delete account row is enabled here only on iOS. This flag is read in the row's
		// condition every time the list is rebuilt.
		_page=new MyAccountPageWidget(servicesContainer!){Listener=this,IsDeleteAccountAvailable = MisalioDevice.RuntimePlatform==MisalioDevice.PlatformId.iOS};
	}

	private ProfileTabState? _state;

	/// <summary>
	/// RunAsync must run before HardwareClose, because HardwareClose dereferences _state. Other
	/// actions do nothing while _state is null.
	/// </summary>
	public async Task RunAsync(ProfileTabState state){
		_state=state;
		var pushNotifications=_servicesContainer?.PushNotifications;
		
		_page.Loading=true;
		_page.NeedRequestNotifications=pushNotifications is{CanRequestPermissions:true,Token:null};
		_page.Version=GetVersion();
		_page.CartInfo=CartUtils.GetTotalQuantity(_servicesContainer?.Cart!);
		// The cached session is shown first so the page appears at once. It is then replaced by
		// the result of GetValidSessionAsync, and a null result switches the page to signed-out.
		_page.SetSession(_sessionManager.CurrentSession);
		_page.SetSession(await _sessionManager.GetValidSessionAsync());
		_page.Loading=false;
		
		// Completes only when one of the CompleteWith calls on the state is made by a page action.
		await state.GetResult();
	}

	public override bool HardwareClose(){
		_state!.CompleteWithOpenCamera();
		return true;
	}

	/// <summary>
	/// Example: app version 1.2.3 on Amazon, with a host other than the literal below, gives
	/// "Version [host] 1.2.3a".
	/// </summary>
	private string GetVersion(){
		string version=_servicesContainer!.PlatformInfo.GetAppVersion();

		if(MisalioDevice.RuntimePlatform==MisalioDevice.PlatformId.Amazon)
			version+="a";

		if(MisalioApi.Host!="store.example")
			version="["+MisalioApi.Host+"] "+version;

		return "Version "+version;
	}

	public void OpenCart() {
		_state?.CompleteWithOpenCart();
	}

	public void OpenCamera() {
		_state?.CompleteWithOpenCamera();
	}

	/// <summary>
	/// Navigation actions run through WithCheckInternet from the base class. Tracking events are
	/// sent before that call.
	/// </summary>
	internal void SignIn(){
		WithCheckInternet(() => {
			_state?.CompleteWithOpenLogin();
		});
	}

	internal void OpenTransactionHistory(){
		_tracker!.TrackEvent("TransactionHistoryPressed");
		WithCheckInternet(() => {
			_state?.CompleteWithOpenHistory();
		});
	}

	internal void OpenFAQ(){
		_tracker!.TrackEvent("FAQPressed");
		WithCheckInternet(() => {
			_state?.CompleteWithOpenUserGuide();
		});
	}

	internal void ContactUs(){
		_tracker!.TrackEvent("ContactUsPressed");
		WithCheckInternet(() => {
			_state?.CompleteWithOpenContacts();
		});
	}

	internal void PrivacyPolicy(){
		_tracker!.TrackEvent("PrivacyPolicy");
		WithCheckInternet(() => {
			_state?.CompleteWithOpenPrivacyPolicy();
		});
	}

	internal void TermsAndCondition(){
		_tracker!.TrackEvent("TCPressed");
		WithCheckInternet(() => {
			_state?.CompleteWithOpenTerms();
		});
	}

	internal void ChangePassword(){
		_tracker!.TrackEvent("ChangePasswordPressed");
		var url=_sessionManager.AuthorizeWebUrl("/user/account/edit#change_password");
		_servicesContainer!.ExternalApp.OpenBrowser(url);
	}

	/// <summary>
	/// Setting IsSignedIn to false triggers UpdateItems through the subscription, which hides the
	/// user info and the signed-in rows.
	/// </summary>
	internal void SignOut(){
		_tracker!.TrackEvent("SignOutPressed");

		_sessionManager.LogOut();
		_servicesContainer!.SystemActions.ClearCookies();
		_servicesContainer.FacebookSdk?.Logout();
		_page.IsSignedIn.Value=false;
	}

	/// <summary>
	/// Nothing happens unless the user confirms the alert. Deletion uses CurrentSession, so it
	/// assumes a signed-in session. Local sign-out steps run only after the API call finishes.
	/// </summary>
	internal async void DeleteAccount()
	{
		var message =	"Are you sure you want to delete account? Your account with MISALIO and all your data will be deleted!";
		var deleteButton="Delete anyway";
		var cancelButton="Cancel";
		var result=await _servicesContainer!.Alert.DisplayAlert("Delete account", message, deleteButton, cancelButton);
		if (result)
		{
			_tracker!.TrackEvent("DeleteAccountPressed");
			await MisalioApi.DeleteAccount(_sessionManager.CurrentSession!);
			_sessionManager.LogOut();
			_servicesContainer.SystemActions.ClearCookies();
			_servicesContainer.FacebookSdk?.Logout();
			_page.IsSignedIn.Value = false;
		}
	}

	internal void RequestNotifications(){
		_servicesContainer!.PushNotifications?.RequestPermissions();
	}
}

class MyAccountPageWidget:DefaultPageWidgetBase{
	private readonly float _safeAreaTop;
	/// <summary>
	/// Rows are kept in creation order, which is also their display order. UpdateItems filters them
	/// by their conditions each time it runs.
	/// </summary>
	private readonly List<(AWidget Widget,Func<bool> Condition)> _items=new();
	private readonly MyAccountUserInfoWidget _userInfo;
	private readonly MyAccountTopMenuWidget _topMenu;
	private readonly BottomMenuWidget _bottomMenu;
	private readonly VerticalGridWidget _content;
	private readonly VerticalStackWidget _list;
	private readonly TextWidget _version;
	private readonly ImageRepository _imageRepository;
	public bool IsDeleteAccountAvailable;
	public MyAccountPageController? Listener{get;internal set;}

	public readonly BindableValue<bool> IsSignedIn=new(false);

	public int CartInfo{
		get=>_bottomMenu.CartInfo;
		set=>_bottomMenu.CartInfo=value;
	}

	public string Version{
		get=>_version.Text;
		set=>_version.Text=value;
	}

	public bool NeedRequestNotifications{
		get=>_topMenu.NeedRequestNotifications;
		set=>_topMenu.NeedRequestNotifications=value;
	}

	public MyAccountPageWidget(TorlaToContainer servicesContainer):base(servicesContainer.ImageRepository) {
		_imageRepository = servicesContainer.ImageRepository;
		var platformInfo=servicesContainer.PlatformInfo;

		_safeAreaTop=(float)platformInfo.SafeAreaInsetsTop;

		var fill=new BorderWidget{
			FillColor=(0xff,0xff,0xff),
		};

		// Title, icon resource, arrow flag, tap action and an optional visibility condition. Rows
		// without a condition are always shown.
		CreateItem("Sign in","myaccount_signin.png",false,()=>Listener?.SignIn(),()=>!IsSignedIn.Value);
		CreateItem("Transaction history","myaccount_history.png",true,()=>Listener?.OpenTransactionHistory(),()=>IsSignedIn.Value);
		CreateItem("FAQ","myaccount_faq.png",true,()=>Listener?.OpenFAQ());
		CreateItem("Contact us","myaccount_contact.png",true,()=>Listener?.ContactUs());
		CreateItem("Terms & conditions","myaccount_terms.png",true,()=>Listener?.TermsAndCondition());
		CreateItem("Privacy policy","myaccount_terms.png",true,()=>Listener?.PrivacyPolicy());
		CreateItem("Change password","myaccount_password.png",true,()=>Listener?.ChangePassword(),()=>IsSignedIn.Value);
		CreateItem("Sign out","myaccount_signout.png",false,()=>Listener?.SignOut(),()=>IsSignedIn.Value);
		CreateItem("Delete account",null,false,()=>Listener?.DeleteAccount(),()=>IsSignedIn.Value && IsDeleteAccountAvailable);

		_userInfo=new MyAccountUserInfoWidget(_imageRepository);

		_topMenu=new MyAccountTopMenuWidget(_imageRepository,"My account",_safeAreaTop,()=>Listener?.RequestNotifications());

		_bottomMenu=new BottomMenuWidget(_imageRepository,platformInfo,OpenCamera,OpenCart,null);

		_list=new VerticalStackWidget{
			LayoutParams=new LayoutParams().WithTop(0)
		};

		var listPanel=new OverflowWidget{
			Widgets=_list
		};

		_version=new TextWidget{
			Text="Version 0.0.0",
			TextColor=(0,0,0,127),
			LayoutParams=new LayoutParams().WithHeight(20).WithBottom(16)
		};

		var languageSeparator=new BorderWidget{
			FillColor=(0,0,0,7),
			LayoutParams=new LayoutParams().WithHeight(1).WithTop(-1)
		};

		var separator=new MyAccountSeparatorWidget();

		// _userInfo is left out here. UpdateItems inserts it after _topMenu while signed in.
		_content=new VerticalGridWidget{
			Widgets=(_topMenu,separator,listPanel,_version,languageSeparator,_bottomMenu),
		};

		Widgets=(fill,_content,_loading,_noInternet);

		// UpdateItems runs when IsSignedIn changes, so the layout follows SetSession, SignOut and
		// DeleteAccount.
		IsSignedIn.Subscribe(UpdateItems);
	}

	/// <summary>
	/// A null session does not clear the user info texts. The widget is only removed from the
	/// layout.
	/// </summary>
	public void SetSession(Session? session){
		if(session!=null) {
			IsSignedIn.Value = true;
			_userInfo.SetInfo(session.FirstName, session.LastName, session.Email);
		}
		else {
			IsSignedIn.Value = false;
		}
	}

	/// <summary>
	/// Removing _userInfo first keeps the insert from adding it twice. The top menu's blue area is
	/// stretched down under the user info and separator, and the negative bottom margin cancels the
	/// extra height in the flow. Example with safeAreaTop 20, signed in: height 20+44+76+20=160
	/// with bottom -96. Signed out: height 84 with bottom -20.
	/// </summary>
	private void UpdateItems(){
		var widgets=_content.Widgets.Where(it => it!=_userInfo).ToList();
		if(IsSignedIn.Value) {
			widgets.Insert(1,_userInfo);
			_topMenu.LayoutParams=new LayoutParams().WithHeight(_safeAreaTop+MyAccountTopMenuWidget.ContentHeight+MyAccountUserInfoWidget.DefaultHeight+MyAccountSeparatorWidget.DefaultHeight).WithBottom(-(MyAccountUserInfoWidget.DefaultHeight+MyAccountSeparatorWidget.DefaultHeight));
		}
		else {
			_topMenu.LayoutParams=new LayoutParams().WithHeight(_safeAreaTop+MyAccountTopMenuWidget.ContentHeight+MyAccountSeparatorWidget.DefaultHeight).WithBottom(-MyAccountSeparatorWidget.DefaultHeight);
		}
		_content.Widgets=widgets.ToArray();

		// Each condition is evaluated now, so a row's visibility changes only when this method
		// runs.
		_list.Widgets=_items.Where(it => it.Condition()).Select(it => it.Widget).ToImmutableList();
	}

	/// <summary>
	/// Each row is built once here and only shown or hidden later. The button is added first and
	/// spans the panel, with icon, arrow, title and bottom border added after it.
	/// </summary>
	private void CreateItem(string title,string? iconName,bool showArrow,Action action,Func<bool>? condition=null){
		var list=new List<AWidget>{
			new ButtonWidget{
				AnimateInteractions=true,
				ClickAction=action
			}
		};
		if(iconName!=null) {
			list.Add(new ImageWidget{
			Image=_imageRepository.GetImage(iconName),
			LayoutParams=new LayoutParams().WithSize(20,20).WithLeft(15)
			});
		}
		if(showArrow){
			list.Add(new ImageWidget{
				Image=_imageRepository.GetImage("myaccount_arrow.png"),
				LayoutParams=new LayoutParams().WithSize(20,20).WithRight(15)
			});
		}

		// A Delete row is detected by its title. It gets red text, an extra top border and a 50
		// top margin that sets it apart from the rows above.
		var isDelete=title.StartsWith("Delete");

		list.Add(new TextWidget{
			Text=title,
			TextColor=isDelete?0xFF0000CC:(RgbaColor)0x000000CC,
			HorizontalTextAlignment=TextAlignment.Left,
			LayoutParams=new LayoutParams().WithLeft(50).WithRight(50)
		});

		list.Add(new BorderWidget{
			FillColor=0xF2F5FAFF,
			LayoutParams=new LayoutParams().WithHeight(1).WithBottom(0)
		});

		if(isDelete){
			list.Add(new BorderWidget{
				FillColor=0xF2F5FAFF,
				LayoutParams=new LayoutParams().WithHeight(1).WithTop(0)
			});
		}

		OverflowWidget panel=new OverflowWidget{
			LayoutParams=new LayoutParams().WithHeight(47).WithTop(isDelete?50:0),
			Widgets=list.ToImmutableList()
		};

		// A null condition becomes always true, so every stored item has a callable condition.
		condition??=()=>true;
		_items.Add((panel,condition));
	}

	private void OpenCart(){
		Listener?.OpenCart();
	}

	private void OpenCamera(){
		Listener?.OpenCamera();
	}
}

/// <summary>
/// A white rounded border 40 tall, shifted 20 below its 21-tall box, so only its rounded top shows
/// over the blue area of the top menu.
/// </summary>
class MyAccountSeparatorWidget:OverflowWidget{
	public const float DefaultHeight=20;

	public MyAccountSeparatorWidget(){
		var border=new BorderWidget{
			Radius=20,
			FillColor=(255,255,255),
			LayoutParams=new LayoutParams().WithBottom(-20).WithHeight(40)
		};
		Widgets=border;
		LayoutParams=new LayoutParams().WithBottom(-1).WithHeight(21);
	}
}

class MyAccountUserInfoWidget:OverflowWidget{
	public const float DefaultHeight=76;

	private readonly TextWidget _fio;
	private readonly TextWidget _name;
	private readonly TextWidget _email;

	public MyAccountUserInfoWidget(ImageRepository imageRepository){
		var borderCircle=new BorderWidget{
			Radius=30,
			FillColor=(255,255,255),
			StrokeThickness=1,
			StrokeColor=(0,204,153),
			LayoutParams=new LayoutParams().WithSize(60,60).WithTop(8).WithLeft(15)
		};

		_fio=new TextWidget{
			Text="AK",
			TextColor=(0,204,153),
			Font=imageRepository.Bold,
			FontSize=20,
			LayoutParams=new LayoutParams().WithSize(60,60).WithTop(8).WithLeft(15)
		};

		_name=new TextWidget{
			Text="Alejkfdkjb Kirjsdkbv",
			TextColor=(255,255,255),
			Font=imageRepository.Bold,
			FontSize=16,
			HorizontalTextAlignment=TextAlignment.Left,
			LayoutParams=new LayoutParams().WithHeight(22).WithTop(16).WithLeft(85)
		};

		_email=new TextWidget{
			Text="email@mail.example",
			TextColor=(255,255,255),
			FontSize=14,
			HorizontalTextAlignment=TextAlignment.Left,
			LayoutParams=new LayoutParams().WithHeight(22).WithTop(39).WithLeft(85)
		};

		Widgets=(borderCircle,_fio,_name,_email);
		LayoutParams=new LayoutParams().WithHeight(DefaultHeight);
	}

	/// <summary>
	/// Initials take the first letter of each name and skip non-letters. For example, "Jean" and
	/// "O'Neil" give "JO", and a last name with no letters gives just "J". When neither name has a
	/// letter, "-" is shown.
	/// </summary>
	public void SetInfo(string firstName,string lastName,string email){
		var fioChars=firstName.Where(char.IsLetter).Take(1).Concat(lastName.Where(char.IsLetter).Take(1));
		var fio=String.Join("",fioChars);
		if(fio.Length==0) fio="-";
		_fio.Text=fio;
		_name.Text=firstName+" "+lastName;
		_email.Text = email;
	}
}

/// <summary>
/// Title and bell button are placed below safeAreaTop, while the blue fill covers the whole widget,
/// including its stretched height.
/// </summary>
class MyAccountTopMenuWidget : OverflowWidget{
	public const float ContentHeight=44;

	private readonly ButtonWidget _button;

	/// <summary>
	/// The bell button shows only while the controller reports that permissions can be requested
	/// and there is no push token yet.
	/// </summary>
	public bool NeedRequestNotifications{
		get=>_button.Visible;
		set=>_button.Visible=value;
	}

	public MyAccountTopMenuWidget(ImageRepository imageRepository,string title,float safeAreaTop,Action rightAction){
		var blue=new BorderWidget{
			FillColor=(0x52,0xbe,0xff),
		};

		var textWidget=new TextWidget{
			Text=title,
			TextColor=(0xff,0xff,0xff),
			FontSize=17,
			Font=imageRepository.OpenSans600,
			LayoutParams=new LayoutParams().WithHeight(ContentHeight).WithTop(safeAreaTop)
		};

		_button = new ButtonWidget{
			Icon=imageRepository.GetImage("myaccount_bell.png"),
			IconSize=(24,24),
			LayoutParams=new LayoutParams().WithSize(ContentHeight,ContentHeight).WithRight(0).WithTop(safeAreaTop),
			ClickAction=rightAction
		};

		Widgets=(blue,textWidget,_button);
	}
}
