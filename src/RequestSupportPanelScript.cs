/*
 * Opens a support request from a dropdown of topics. Awake loads the "SupportInfo" info doc and
 * fills the dropdown with each row's Description in row order, so the dropdown index equals the
 * row index. On yes, SubmitButtonHandler reads the selected row's Tags, Description and SendSave
 * cells. It may upload the save, then opens a Zendesk ticket tagged with the game name, device
 * type and the row's tags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RequestSupportPanelScript : PanelScript
{    
    public Dropdown supportDropdown;

    InfoDoc supportInfoDoc;

    protected override void Awake()
    {
        base.Awake();

        // Added here and removed in OnDestroy, so the handler is attached exactly once for the
        // panel's life.
        yesButtonDelegate += SubmitButtonHandler;
        supportInfoDoc = InfoDocs.GetInfoDoc("SupportInfo");
        int rowCount = supportInfoDoc.GetRowCount();
        List<Dropdown.OptionData> optionDatas = new List<Dropdown.OptionData>();

        for (int i = 0; i < rowCount; i++)
        {
            string description = string.Empty;
            Dropdown.OptionData optionData = new Dropdown.OptionData();

            supportInfoDoc.TryGetCell<string>(i, "Description", out description);
            optionData.text = description;

            optionDatas.Add(optionData);
        }

        supportDropdown.options = optionDatas;
    }


    protected override void OnDestroy()
    {
        yesButtonDelegate -= SubmitButtonHandler;
        base.OnDestroy();
    }

    void SubmitButtonHandler(PanelScript script)
    {
        // Takes the last dot-separated part of the bundle identifier, lower-cased, so an
        // identifier ending in ".mygame" yields "mygame".
        string[] bundlePieces = GameModel.bundleIdentifier.Split('.');
        string gameName = bundlePieces[bundlePieces.Length - 1].ToLower();
        string tags = supportInfoDoc.GetCellString(supportDropdown.value, "Tags");
        string subject = supportInfoDoc.GetCellString(supportDropdown.value, "Description");
        bool sendSaveFile = false;
        supportInfoDoc.TryGetCell<bool>(supportDropdown.value, "SendSave", out sendSaveFile);

        if(tags == null)
        {
            tags = string.Empty;
        }

        // The save is uploaded only when both the chosen row asks for it and the server flag
        // allows it.
        if(sendSaveFile && ServerVarsModel.zendeskSaveUploading)
        {
            SaveModel.instance.UploadSaveToServer("Zendesk", string.Empty);
        }

        // The tags argument is one comma-joined string: game name, lower-cased device type, then
        // the row's tags, which may be empty.
        ZendeskController.instance.OpenCreateTicket(gameName + "," + GameModel.deviceType.ToString().ToLower() + "," + tags, subject);
    }
}
