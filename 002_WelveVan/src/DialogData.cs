/*
 * Defines localized dialog content. DialogData holds groups of string constants and two
 * dictionaries of DialogInfo. DialogInfo turns its raw key arrays into display text through
 * SmartLocalization's LanguageManager. Init must run before NewBody, NewButtons or NewSubject are
 * read, because only Init builds those arrays. Body keys may contain '_' to ask for a count-based
 * lookup and '+' to join several keys into one line. An optional list of strings fills {0}, {1}, …
 * placeholders and is used up in order across all body lines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SmartLocalization;

#pragma warning disable 0219
#pragma warning disable 0414
#pragma warning disable 0168

/// <summary>
/// Dotted constants fall into groups by prefix (tutorial, button, header, text), while the kSimple*
/// and kSpecial* values are short lowercase codes instead. The only instance data is the two
/// dictionaries.
/// </summary>
public class DialogData
{
	#region CONSTANT

	//TURORIAL
	public const string kTutBankBtn = "TALNETRO.Text.Tutorial.BankBtn";
	public const string kTutCharity = "TALNETRO.Text.Tutorial.Charity";
	public const string kTutCharityBtn = "TALNETRO.Text.Tutorial.CharityBtn";
	public const string kTutHomeBtn = "TALNETRO.Text.Tutorial.HomeBtn";
	public const string kTutPot = "TALNETRO.Text.Tutorial.Pot";
	public const string kTutTicket = "TALNETRO.Text.Tutorial.Ticket";
	public const string kTutTalnetroBtn = "TALNETRO.Text.Tutorial.TalnetroBtn";


	//BUTTON
	public const string kBtnCancel = "TALNETRO.Popup.Btn.Cancel";
	public const string kBtnCollect = "TALNETRO.Popup.Btn.Collect";
	public const string kBtnInvite = "TALNETRO.Popup.Btn.Invite";
	public const string kBtnLater = "TALNETRO.Popup.Btn.Later";
	public const string kBtnNext = "TALNETRO.Popup.Btn.Next";	
	public const string kBtnOk = "TALNETRO.Popup.Btn.Ok";
	public const string kBtnPlay = "TALNETRO.Popup.Btn.Play";
	public const string kBtnResolve = "TALNETRO.Popup.Btn.Resolve";
	public const string kBtnShare = "TALNETRO.Popup.Btn.Share";
	public const string kBtnSkip = "TALNETRO.Popup.Btn.Skip";	
	public const string kBtnTryAgain = "TALNETRO.Popup.Btn.TryAgain";
	public const string kBtnUpdate = "TALNETRO.Popup.Btn.Update";
	public const string kBtnWantMore = "TALNETRO.Popup.Btn.WantMore";
	public const string kBtnYes = "TALNETRO.Popup.Btn.Yes";
	public const string kBtnBalance = "TALNETRO.Popup.Btn.CheckBalance";

	//GROUND
	public const string kHeaderAwesome = "TALNETRO.Header.Awesome";	
	public const string kHeaderCantConnect = "TALNETRO.Header.CannotConnect";
	public const string kHeaderCongrats = "TALNETRO.Header.Congrats";
	public const string kHeaderConnectFB = "TALNETRO.Header.ConnectFB";
	public const string kHeaderFreeTicket = "TALNETRO.Header.FreeTicket";
	public const string kHeaderInfo = "TALNETRO.Header.Info";
	public const string kHeaderInvalidCode = "TALNETRO.Header.InvalidCode";
	public const string kHeaderInviteBonus = "TALNETRO.Header.InviteBonus";
	public const string kHeaderLoadingFailed = "TALNETRO.Header.LoadingFailed";
	public const string kHeaderNewVersion = "TALNETRO.Header.NewVersion";
	public const string kHeaderNewVersionNeed = "TALNETRO.Header.NewVersionNeed";
	public const string kHeaderPurchaseFailed = "TALNETRO.Header.PurchaseFailed";
	public const string kHeaderSessionExp = "TALNETRO.Header.SessionExp";
	public const string kHeaderSuccess = "TALNETRO.Header.Success";
	public const string kHeaderWelcome = "TALNETRO.Header.Welcome";

	//TEXT
	public const string kTxtAge = "TALNETRO.Text.AgeLimit";
	public const string kTxtAlreadySupportCharity = "TALNETRO.Text.AlreadySupportCharity";
	public const string kTxtBirthdayFailed = "TALNETRO.Text.BirthdayFailed";
	public const string kTxtBooster = "TALNETRO.Text.Booster";
	public const string kTxtBoosterAct = "TALNETRO.Text.BoosterAct";
	public const string kTxtBoosterNo = "TALNETRO.Text.BoosterNo";
	public const string kTxtCodeExpired = "TALNETRO.Text.CodeExpired";
	public const string kTxtCodeInvalid = "TALNETRO.Text.CodeInvalid";
	public const string kTxtCodeUsed = "TALNETRO.Text.CodeUsed";
	public const string kTxtConnectFB = "TALNETRO.Text.ConnectFB";
	public const string kTxtContactFailed = "TALNETRO.Text.ContactFailed";
	public const string kTxtEmailDuplicate = "TALNETRO.Text.EmailDuplicate";
	public const string kTxtEmailFailed = "TALNETRO.Text.EmailFailed";
	public const string kTxtEmailFBUsed = "TALNETRO.Text.EmailFBUsed";
	public const string kTxtEmailInvalid = "TALNETRO.Text.EmailInvalid";
	public const string kTxtErrorServer = "TALNETRO.Text.ErrorServer";
	public const string kTxtFBExisted = "TALNETRO.Text.FBExisted";
	public const string kTxtFBFailed = "TALNETRO.Text.FBFailed";
	public const string kTxtFBShare = "TALNETRO.Text.FBShare";
	public const string kTxtGotCharacter = "TALNETRO.Text.GotCharacter";
	public const string kTxtInfo1 = "TALNETRO.Text.Info1";
	public const string kTxtInfo2 = "TALNETRO.Text.Info2";
	public const string kTxtInfo3 = "TALNETRO.Text.Info3";
	public const string kTxtInfo4 = "TALNETRO.Text.Info4";
	public const string kTxtInfo5 = "TALNETRO.Text.Info5";
	public const string kTxtLoadingFailed = "TALNETRO.Text.LoadingFailed";
	public const string kTxtLoginCancel = "TALNETRO.Text.LoginCancel";
	public const string kTxtNoEmail = "TALNETRO.Text.NoEmail";
	public const string kTxtNoInternet = "TALNETRO.Text.NoInternet";
	public const string kTxtNoOffers = "TALNETRO.Text.NoOffers";
	public const string kTxtNoPot = "TALNETRO.Text.NoPot";
	public const string kTxtNoRecord = "TALNETRO.Text.NoRecord";
	public const string kTxtNotEnoughTicketInBank = "TALNETRO.Text.NotEnoughTicketInBank";
	public const string kTxtNoTicketInBank = "TALNETRO.Text.NoTicketInBank";
	public const string kTxtNotification = "TALNETRO.Text.Notification";	
	public const string kTxtPasswordFailed = "TALNETRO.Text.PasswordFailed";
	public const string kTxtPasswordInvalid = "TALNETRO.Text.PasswordInvalid";
	public const string kTxtPasswordNotFound = "TALNETRO.Text.PasswordNotFound";
	public const string kTxtPasswordNotMatch = "TALNETRO.Text.PasswordNotMatch";
	public const string kTxtProblem = "TALNETRO.Text.Problem";
	public const string kTxtPurchaseFailed = "TALNETRO.Text.PurchaseFailed";
	public const string kTxtPurchaseNotValid = "TALNETRO.Text.PurchaseNotValid";
	public const string kTxtRefBlank = "TALNETRO.Text.RefBlank";
	public const string kTxtRefBonusA = "TALNETRO.Text.RefBonusA";
	public const string kTxtRefBonusB = "TALNETRO.Text.RefBonusB";
	public const string kTxtRefInvalid = "TALNETRO.Text.RefInvalid";
	public const string kTxtRefSelf = "TALNETRO.Text.RefSelf";
	public const string kTxtRefThanks = "TALNETRO.Text.RefThanks";
	public const string kTxtRefUsed = "TALNETRO.Text.RefUsed";
	public const string kTxtNativeX = "TALNETRO.Text.NativeX";
	public const string kTxtRefWelcome1 = "TALNETRO.Text.RefWelcome1";
	public const string kTxtRefWelcome2 = "TALNETRO.Text.RefWelcome2";
	public const string kTxtResetPassword = "TALNETRO.Text.ResetPassword";
	public const string kTxtSessionExpired = "TALNETRO.Text.SessionExpired";	
	public const string kTxtSupportCharity = "TALNETRO.Text.SupportCharity";
	public const string kTxtUnlockedGame = "TALNETRO.Text.UnlockedGame";
	public const string kTxtVersionAvailable = "TALNETRO.Text.VersionAvailable";
	public const string kTxtVersionNeed = "TALNETRO.Text.VersionNeed";	
	public const string kTxtVideoLimit = "TALNETRO.Text.VideoLimit";
	public const string kTxtWatchVideo = "TALNETRO.Text.WatchVideo";

	// SIMPLE PARSE
	public const string kSimpleBirthdayFailed = "birthday_failed";
	public const string kSimpleContactList = "contact_list";
	public const string kSimpleRefBlank = "ref_blank_code";
	public const string kSimpleRefInvalid = "ref_invalid_code";
	public const string kSimpleRefSelf = "ref_self";
	public const string kSimpleRefAleradyUsed = "ref_already_used";
	public const string kSimpleBonusInvalid = "bonus_invalid_code";
	public const string kSimpleBonusExpired = "bonus_expired";
	public const string kSimpleBonusAleradyUsed = "bonus_already_used";
	public const string kSimpleBoosterAlreadyAct = "err_booster_act";
	public const string kSimpleNoBooster = "err_no_booster";
	public const string kSimpleChgPassFailed = "err_chg_password";
	public const string kSimpleChgPassNotFound = "err_chg_password_not_found";
	public const string kSimpleEmailUsedByFb = "err_email_used_by_facebook";
	public const string kSimpleFbAlreadyExisted = "err_facebook_already_existed";	
	public const string kSimpleNoPot = "err_no_pot";
	public const string kSimpleEmailDuplicate = "err_email_duplicate";
	public const string kSimpleErrorProblem = "err_problem";
	public const string kSimpleNoRecord = "err_no_record";
	public const string kSimpleVideoLimit = "err_video_limit";
	public const string kSimpleResetPassSuccess = "success_reset_pass";
	public const string kSimpleCantFindEmail = "err_cant_find_email";
	public const string kSimpleErrorRequest = "err_request";
	public const string kSimpleConnectWithFb = "connect_with_facebook";	
	public const string kSimplePurchasedFailed = "purchase_failed";

	// SPECIAL PARSE
	public const string kSpecialBooster = "got_booster";
	public const string kSpecialEmailFailed = "email_failed";
	public const string kSpecialEmailInvalid = "email_invalid";
	public const string kSpecialEmailPassNoMatch = "email_password_nomatch";
	public const string kSpecialEmailPassInvalid = "email_password_invalid";
	public const string kSpecialFbFailed = "facebook_failed";
	public const string kSpecialGotCharacter = "got_character";
	public const string kSpecialInfo = "info";
	public const string kSpecialNoInternet = "no_internet";
	public const string kSpecialRefBonus = "ref_bonus";
	public const string kSpecialRefWelcome = "ref_welcome";
	public const string kSpecialSessionExpired = "session_expired";
	public const string kSpecialVerisonAvailable = "version_available";
	public const string kSpecialVersionNeed = "version_need";
	public const string kSpecialWatchedVideo = "watched_video";
	public const string kSpecialCharity = "charity_support";
	public const string kSpecialUnlockGame = "unlock_game";

	#endregion


	/// <summary>
	/// Neither map is created in this class, so both stay null until assigned from outside.
	/// </summary>
	public Dictionary<string, DialogInfo> simple;
	public Dictionary<string, DialogInfo> special;
}

/// <summary>
/// One dialog's raw keys for the body lines, the buttons and the subject, plus the resolved texts
/// that Init produces from them.
/// </summary>
public class DialogInfo
{
	#region CONSTANT

	/// <summary>
	/// A '_' anywhere in a body key marks it as count-aware. Init removes every '_' from the key,
	/// so "Ref_Bonus_" is looked up as "RefBonus", and passes a number from num along with it.
	/// </summary>
	public const string kPuralString = "_";
	/// <summary>
	/// A '+' splits one body entry into several keys whose texts are joined with spaces.
	/// </summary>
	public const string kSeperateString = "+";

	#endregion

	public string[] body;
	public string[] buttons;
	/// <summary>
	/// The subject is looked up as a key too, so when no subject is set the default "Info" goes to
	/// GetTextValue unchanged.
	/// </summary>
	public string subject = "Info";

	/// <summary>
	/// Filled only by Init, so these are null until then, and each call replaces them.
	/// </summary>
	private string[] _newBody;
	private string[] _newButtons;
	private string _newSubject;

	/// <summary>
	/// Returns the internal array itself, not a copy, so a caller writing into it changes what
	/// later reads see.
	/// </summary>
	public string[] NewBody {
		get {
			return _newBody;
		}
	}

	public string[] NewButtons {
		get {
			return _newButtons;
		}
	}

	public string NewSubject {
		get {
			return _newSubject;
		}
	}	

	/// <summary>
	/// Both lists are optional. num values are cast to int, so numbers outside the int range do not
	/// keep their value. str is shared by every body line: GetNewString removes used entries from
	/// the caller's own list object, so the list passed in is changed by this call.
	/// </summary>
	public void Init(List<string> str = null, List<long> num = null)
	{
		// body and buttons must be non-null, because their lengths size the output arrays.
		_newBody = new string[body.Length];
		for (int i = 0; i < body.Length; ++i) {
			string realTxt;
			// For a '+' entry, each part is resolved on its own and appended after a space, so the
			// line starts with a space: "A+B" gives " textA textB".
			if (body[i].IndexOf(kSeperateString) != -1) {
				// StringSplitOptions.None keeps empty parts, so "A++B" yields an empty middle key
				// that is still looked up.
				string[] singlePart = body[i].Split(new string[]{kSeperateString}, StringSplitOptions.None);
				string result = string.Empty;
				for (int j = 0; j < singlePart.Length; j++) {
					if (singlePart[j].IndexOf(kPuralString) != -1) {
						string key1 = singlePart[j].Replace(kPuralString, string.Empty);
						int index1 = i * singlePart.Length + j;
						if (num != null && index1 < num.Count) {
							realTxt = LanguageManager.Instance.GetTextValue(key1, (int)num[index1]);
						} else {
							realTxt = LanguageManager.Instance.GetTextValue(key1);
						}
					} else {
						string key2 = singlePart[j];
						realTxt = LanguageManager.Instance.GetTextValue(key2);
					}
					// Every part draws placeholders from the same shrinking list: if part one uses
					// [a,b] from [a,b,c], part two starts again at {0} with [c].
					if (str != null && str.Count > 0) {
						result += " " + GetNewString(realTxt, ref str);
					} else {
						result += " " + realTxt;
					}
				}
				_newBody[i] = result;
			}else {		
				// Without '+', the count comes from num at the body index itself, so body[2] reads
				// num[2].
				if (body[i].IndexOf(kPuralString) != -1) {
					string key = body[i].Replace(kPuralString, string.Empty);
					if (num != null && i < num.Count) {
						realTxt = LanguageManager.Instance.GetTextValue(key, (int)num[i]);
					} else {
						realTxt = LanguageManager.Instance.GetTextValue(key);
					}
				} else {
					realTxt = LanguageManager.Instance.GetTextValue(body[i]);
				}
				// Once earlier lines have emptied str, later lines keep their looked-up text as
				// is, including any {n} left in it.
				if (str != null && str.Count > 0) {
					_newBody[i] = GetNewString(realTxt, ref str);
				} else {
					_newBody[i] = realTxt;
				}
			}						
		}

		// Buttons and the subject are looked up directly, with no count or placeholder handling.
		_newButtons = new string[buttons.Length];
		for (int i = 0; i < buttons.Length; ++i) {
			_newButtons[i] = LanguageManager.Instance.GetTextValue(buttons[i]);
		}

		_newSubject = LanguageManager.Instance.GetTextValue(subject);
	}

	/// <summary>
	/// Fills {0}, {1}, ... in order and stops at the first placeholder missing from str. The
	/// parameters already used are then removed from the front, so the next text starts again at
	/// {0]. Example: params [a,b,c] with "{0} {1}" stops at i=2 and leaves [c]. If every parameter
	/// is used, the list is emptied.
	/// </summary>
	private string GetNewString(string str, ref List<string> strParams)
	{
		string result = str;
		for (int i = 0; i < strParams.Count; ++i) {
			string parsedStr = "{" + i.ToString() + "}";
			// Placeholders must be numbered from {0} with no gaps. A text using only {1} stops at
			// i=0, removes nothing, and is returned unchanged.
			if (result.IndexOf(parsedStr) != -1) {
				// Replace fills every occurrence of {i}, so a repeated {0} takes the same
				// parameter each time.
				result = result.Replace(parsedStr, strParams[i]); 
			} else {
				strParams.RemoveRange(0, i);
				return result;
			}
		}
		
		strParams.Clear();
		return result;
	}
}
