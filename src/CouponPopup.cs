/*
 * Redeems a coupon code with the server and credits the gems and rolls it returns; the submit
 * button stays off from request until reply.
 */
using UnityEngine;
using UnityEngine.UI;

using SoldeFen;

public class CouponPopup : BasePopup<CouponPopup>
{
	public InputField txtCoupon;
	public Button btnSubmit;

	public override void Show()
	{
		base.Show();
		btnSubmit.interactable = true;
	}

	public void OnBtnSubmit()
	{
		// Codes are trimmed and upper-cased; an empty entry is ignored without a message.
		string code = txtCoupon.text.Trim().ToUpper();
		if(code.Length == 0)
			return;

		if(code.Length < 8 || code.Length > 9)
		{
			MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_coupon_invalid"));
			return;
		}

		btnSubmit.interactable = false;

		// An 8-character code gets a dash after its fourth character, so ABCD1234 is sent as
		// ABCD-1234; a 9-character code is sent as typed.
		UserController.CouponCheck(new pCoupon{ Code = code.Length == 8 ? code.Insert(4, "-") : code, }, (res) =>
			{
				pCoupon ret = res as pCoupon;
				if(ret.Result)
				{
					if(ret.Gem > 0 && ret.Roll > 0)
						MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_rolls_gems", ret.Roll, ret.Gem));
					else if(ret.Gem > 0)
						MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_gems", ret.Gem));
					else if(ret.Roll > 0)
						MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_rolls", ret.Roll));
					UserData.Current.Gem += ret.Gem;
					UserData.Current.Rolls += ret.Roll;
					// Cleared only on success, so a rejected code can be corrected.
					txtCoupon.text = string.Empty;
				}else
				{
					MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_coupon_invalid"));
				}

				btnSubmit.interactable = true;
			});
	}

	protected override void Close()
	{
		base.Close();
		GamePanel.Instance.AutoRoll();
	}
}
