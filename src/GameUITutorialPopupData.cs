/*
 * Configures a tutorial popup once, in Start. It shows the character face texture that matches the
 * player's selected face, then sets the prompt text and button ids for the popup's tutorial type.
 * TutorialType must therefore be assigned before Start runs, because it is not read again
 * afterwards.
 */
using UnityEngine;

public class GameUITutorialPopupData : MonoBehaviour
{
    public UITexture uiCharacterTexture;
    public UILabel uiPromptLabel;
    public GameUISpriteIDButton uiGoButton;
    public GameUISpriteIDButton uiCloseButton;

    public Texture faceTexture1;
    public Texture faceTexture2;
    public Texture faceTexture3;
    public Texture faceTexture4;

    public string tutorialPromptKey1;
    public string tutorialPromptKey2;

    public GameTutorialType TutorialType
    {
        get;

        set;
    }
    // Use this for initialization
    void Start()
    {
        UpdateTutorialInfo();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void UpdateTutorialInfo()
    {
        Texture curFaceTexture = null;
        // A face type with no case, or a face slot with no texture, leaves the current texture as
        // it is.
        GameSelectFaceType curSelectFaceType = GameData.SharedData.SelectedFaceType;
        switch (curSelectFaceType)
        {
            case GameSelectFaceType.Face1:
                {
                    curFaceTexture = faceTexture1;
                }
                break;
            case GameSelectFaceType.Face2:
                {
                    curFaceTexture = faceTexture2;
                }
                break;
            case GameSelectFaceType.Face3:
                {
                    curFaceTexture = faceTexture3;
                }
                break;
            case GameSelectFaceType.Face4:
                {
                    curFaceTexture = faceTexture4;
                }
                break;
        }

        if (curFaceTexture != null)
        {
            uiCharacterTexture.mainTexture = curFaceTexture;
            uiCharacterTexture.MakePixelPerfect();
        }

        string promptText = null;
        // For any other tutorial type, promptText stays null and both buttons keep their existing
        // ids.
        switch(TutorialType)
        {
            case GameTutorialType.Tutorial_1:
                {
                    promptText = Localization.Get(tutorialPromptKey1);

                    // In the first tutorial both buttons carry the dance id, so closing also leads
                    // to the dance step.
                    uiGoButton.buttonId = GameButtonId.Tutorial_GoDance;
                    uiCloseButton.buttonId = GameButtonId.Tutorial_GoDance;
                }
                break;
            case GameTutorialType.Tutorial_2:
                {
                    promptText = Localization.Get(tutorialPromptKey2);

                    // In the second tutorial Go leads to face selection, while close gets its own
                    // id.
                    uiGoButton.buttonId = GameButtonId.Tutorial_GoFace;
                    uiCloseButton.buttonId = GameButtonId.Tutorial_Colse;
                }
                break;
        }
        // The label may be left unassigned, and it is written only when present.
        if (uiPromptLabel != null)
        {
            uiPromptLabel.text = promptText;
            uiPromptLabel.MakePixelPerfect();
        }
    }
}
