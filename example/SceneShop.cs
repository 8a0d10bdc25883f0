// The shop part of level 1: "PaymentScreenPanel" with InAppShopManager and its PaymentScreen (single
// dive site, packs, the full pack, prices, buy/back/restore/voucher buttons), the VoucherPanel beside
// it, and the header's shop button.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    const string R_SHOP = "UI Root/UIRegionMap/";

    static partial void BuildShop()
    {
        GameObject panel = Object(R_SHOP + "PaymentScreenPanel");
        Add<UIPanel>(panel);
        GameObject screen = Object(R_SHOP + "PaymentScreenPanel/PaymentScreen");
        Add<UIWidget>(screen);
        screen.SetActive(false);
        InAppShopManager shop = panel.AddComponent<InAppShopManager>();
        shop.priceLabels = new List<UILabel>();
        shop.oldPriceLabels = new List<UILabel>();

        // The single dive site and the packs, in the order of the inventory (unibillInventory.json).
        string s = R_SHOP + "PaymentScreenPanel/PaymentScreen/";
        Add<UILabel>(Object(s + "singlespot_container/label_single_name"));
        shop.singleSpotTex = Add<UITexture>(Object(s + "singlespot_container/texture_reef"));
        shop.reefLabel = Add<UILabel>(Object(s + "singlespot_container/label_reef_name"));
        shop.reefLabelBlue = Add<UILabel>(Object(s + "singlespot_container/label_reef_name_blue"));
        string[] packs = { "singlespot_container", "packs_container/pack3_container", "packs_container/pack7_container",
                           "packs_container/pack15_container", "packs_container/pack35_container",
                           "packs_container/center_container/full_pack_container" };
        string[] handlers = { "onBuyOneDivespot", "onBuyThreeDivespots", "onBuySevenDivespots",
                              "onBuyFifteenDivespots", "onBuyThirtyFiveDivespots", "onBuyAllRedSea" };
        UILabel[] buttonLabels = new UILabel[packs.Length];
        for (int i = 0; i < packs.Length; i++)
        {
            if (i == 5) Add<UIWidget>(Object(s + packs[i]));
            shop.priceLabels.Add(Add<UILabel>(Object(s + packs[i] + "/label_price")));
            if (i > 0) shop.oldPriceLabels.Add(Add<UILabel>(Object(s + packs[i] + "/label_old_price")));
            ShopButton(s + packs[i] + "/btn_buy", shop, handlers[i]);
            buttonLabels[i] = Add<UILabel>(Object(s + packs[i] + "/btn_buy/label"));
        }
        shop.buttonLabel7 = buttonLabels[2];
        shop.buttonLabel15 = buttonLabels[3];
        shop.buttonLabel35 = buttonLabels[4];
        shop.buttonLabelRedSea = buttonLabels[5];
        shop.fullPackageLabel = Add<UILabel>(Object(s + packs[5] + "/label_full_pack"));
        Add<ReefLocalize>(shop.fullPackageLabel.gameObject);
        shop.LimitedTimeBatch = Object(s + "LimitedTimeBatch");
        shop.goRestoreButton = ShopButton(s + "btn_restore", shop, "RestoreTransactions").gameObject;
        ShopButton(s + "btn_voucher", shop, "showRedeemVoucherPanel");
        UIButton back = ShopButton(s + "btn_back", shop, "SetDialogInActive");
        shop.goBackButton = back.gameObject;

        // The voucher panel beside the shop (InAppShopManager finds it under its own parent).
        GameObject voucherPanel = Object(R_SHOP + "VoucherPanel");
        Add<UIWidget>(voucherPanel);
        voucherPanel.SetActive(false);
        GameObject input = Object(R_SHOP + "VoucherPanel/input_voucher");
        shop.voucherInput = Add<UIInput>(input);
        shop.voucherInput.label = Add<UILabel>(Object(R_SHOP + "VoucherPanel/input_voucher/label"));
        Add<VoucherInputAutoSelector>(input);
        ShopButton(R_SHOP + "VoucherPanel/btn_redeem", shop, "OnVoucher");
        ShopButton(R_SHOP + "VoucherPanel/btn_close", shop, "hideRedeemVoucherPanel");

        // The hint popup the screens share (built by the account part).
        PopUpManager hint = ShopFind<PopUpManager>("PopUpHint1Button");
        shop.goPopUpHint = hint.gameObject;
        shop.popUpHintText = hint.popUpHintText;
        Wire(shop, 0);

        // The header's shop button (for guests and users alike) opens the payment screen; the header
        // and the back button close it.
        Late(() =>
        {
            Header header = ShopFind<Header>(null);
            if (header != null)
            {
                header.goPaymentScreen = screen;
                ShopButton(ShopPath(header.transform) + "/btn_shop", header, "OnPaymentButtonClick");
                EventDelegate.Add(back.onClick, new EventDelegate(header, "hidePaymentScreen"));
            }
            BackButton backButton = ShopFind<BackButton>(null);
            if (backButton != null) backButton.paymentGO = screen;
        });
    }

    static string ShopPath(Transform t)
    {
        return t.parent == null ? t.name : ShopPath(t.parent) + "/" + t.name;
    }

    /// <summary>A button whose click calls target.method, as the scene wires it.</summary>
    static UIButton ShopButton(string path, MonoBehaviour target, string method)
    {
        UIButton button = Add<UIButton>(Object(path));
        button.onClick.Add(new EventDelegate(target, method));
        return button;
    }

    /// <summary>A component among the new (not yet active) objects of this scene, optionally by object name.</summary>
    static T ShopFind<T>(string name) where T : Component
    {
        foreach (GameObject root in pending)
            foreach (T found in root.GetComponentsInChildren<T>(true))
                if (name == null || found.name == name) return found;
        return null;
    }
}
