/*
 * Shows the in-game tutorial message for one step number and changes which controls of this panel
 * the player can use while that message is up. ShowTutorialText compares tutorialStep against a
 * fixed set of distinct numbers, so at most one block runs per call. The matched block passes the
 * text list, a Top or Bottom position and a completion callback to InitTutorialPanel. Most
 * callbacks turn the locked controls back on, write 1 under the key TUTORIAL_STEP_NUMBER + step in
 * the shared GameState, and then call ClosePanelTutorial and raise EventHolder events. Many steps
 * first check HasKey on that same key, so the step is skipped while the key is present.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        /// <summary>
        /// Picks the block for tutorialStep, and a value that matches no block does nothing. The
        /// early blocks are separate if statements and the blocks from 103 on form one else-if
        /// chain, but since every compared number is different the effect is the same. Each block
        /// passes texts straight to InitTutorialPanel, except step 5, which builds its own list,
        /// and the second message of step 10. The extra bool and int arguments after the callback
        /// vary from step to step, and their effect is decided inside InitTutorialPanel.
        /// </summary>
        public void ShowTutorialText(List<string> texts, int tutorialStep, bool needOkBtn)
        {
            // Step 2 locks most of the panel, hides the map and shows a single top message. Its
            // callback undoes the locks and records the step as done.
            if (tutorialStep == 2)
            {
                // This is the show-once guard. The key is TUTORIAL_STEP_NUMBER + 2, and the
                // callback below writes 1 under that same key. After the first completed run,
                // HasKey returns true and the whole step is skipped. If the player never reaches
                // the callback, nothing is written and the step shows again on the next call.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    // While the message is up, these three buttons cannot be clicked, so the
                    // player can only follow the tutorial. Any later step that uses them has to
                    // turn them back on. In step 2 the callback does that.
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;
                    // The map panel is deactivated as a whole rather than locked button by button,
                    // and the callback activates it again before anything else.
                    m_mapPanel.SetActive(false);
                    // The character switch button that gets locked depends on the mode. In
                    // HiddenObject mode m_changeFrog is locked, and in any other mode
                    // m_changeWitch is locked.
                    if (m_currentType == ProgresType.HiddenObject)
                    {
                        m_changeFrog.interactable = false;
                    }
                    else
                    {
                        m_changeWitch.interactable = false;
                    }
                    // The callback runs when InitTutorialPanel reports the message as finished. It
                    // restores the panel in roughly the reverse order of the locking above and
                    // writes the completion flag only after that.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_mapPanel.SetActive(true);
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;
                        // The HiddenObject branch is empty, so in that mode m_changeFrog keeps the
                        // false set before the message. In other modes m_changeFrog is turned on
                        // here and m_changeWitch keeps its false, because this callback never
                        // touches m_changeWitch.
                        if (m_currentType == ProgresType.HiddenObject)
                        {
                        }
                        else
                        {
                            m_changeFrog.interactable = true;
                        }

                        // Writing 1 under TUTORIAL_STEP_NUMBER + tutorialStep is what makes the
                        // guard above skip step 2 from now on. The lambda captures tutorialStep,
                        // which is always 2 inside this block, so the key matches the one tested
                        // by HasKey.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        // The panel closes only after the flag is stored, so whatever reacts to
                        // the close already sees step 2 marked as done.
                        ClosePanelTutorial();
                    }, true);
                }
            }


            // Step 4 lifts the star building button above the tutorial overlay so the player can
            // press it while the message is shown. Steps 20 and 29 repeat this block line for
            // line, so a change here usually has to be made in all three.
            if (tutorialStep == 4)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    // The choice is the opposite of step 2. HiddenObject mode locks m_changeWitch,
                    // and the other modes lock m_changeFrog.
                    if (m_currentType == ProgresType.HiddenObject)
                    {
                        m_changeWitch.interactable = false;
                    }
                    else
                    {
                        m_changeFrog.interactable = false;
                    }

                    // The button is made active, moved only on its local z axis to -6500 with x
                    // and y kept, and made clickable. It has to be clickable because it is the
                    // control this step points at, while reload stays locked.
                    m_starBuildingButton.gameObject.SetActive(true);
                    m_starBuildingButton.transform.localPosition = new Vector3(m_starBuildingButton.transform.localPosition.x,
                        m_starBuildingButton.transform.localPosition.y, -6500);
                    m_starBuildingButton.interactable = true;
                    m_buttonReload.interactable = false;
                    // The message shows at the top. The callback puts the button back, writes the
                    // flag, closes the panel and, outside HiddenObject mode, turns m_changeFrog
                    // back on. In HiddenObject mode the callback does not turn m_changeWitch back
                    // on.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        // This step writes the flag first, before moving the button, which is the
                        // reverse of step 2, where the controls are restored first.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);

                        // This moves the button back under m_topPanel. SetAsFirstSibling places it
                        // before the other children of m_topPanel, so in Unity UI it draws
                        // underneath them. Assigning Transform.parent keeps the world position, so
                        // the button does not jump on screen.
                        m_starBuildingButton.transform.parent = m_topPanel.transform;
                        m_starBuildingButton.transform.SetAsFirstSibling();

                        ClosePanelTutorial();

                        // As in step 2, the HiddenObject branch is empty, so in that mode this
                        // step changes no character button when the message closes.
                        if (m_currentType == ProgresType.HiddenObject)
                        {
                        }
                        else
                        {
                            m_changeFrog.interactable = true;
                        }
                    }, false, 1);
                    // This runs right after InitTutorialPanel returns, not in the callback. It
                    // moves the button under this panel's own transform and makes it the last
                    // child, so it draws after its siblings. The callback later undoes both
                    // changes.
                    m_starBuildingButton.transform.parent = transform;
                    m_starBuildingButton.transform.SetAsLastSibling();
                }
            }

            // Step 20 has the same body as step 4: the same locks, the same temporary reparenting
            // of the star building button and the same callback. Only the key that is tested and
            // written differs, which here is TUTORIAL_STEP_NUMBER + 20.
            if (tutorialStep == 20)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    // This follows the same mode rule as step 4. HiddenObject locks the witch
                    // button, and other modes lock the frog button.
                    if (m_currentType == ProgresType.HiddenObject)
                    {
                        m_changeWitch.interactable = false;
                    }
                    else
                    {
                        m_changeFrog.interactable = false;
                    }

                    // The star building button is activated, brought forward on z to -6500 and
                    // made clickable, because it is what this step asks the player to use.
                    m_starBuildingButton.gameObject.SetActive(true);
                    m_starBuildingButton.transform.localPosition = new Vector3(m_starBuildingButton.transform.localPosition.x,
                        m_starBuildingButton.transform.localPosition.y, -6500);
                    m_starBuildingButton.interactable = true;
                    m_buttonReload.interactable = false;
                    // The callback writes the step 20 flag, returns the button to m_topPanel as
                    // its first child, closes the panel and, in modes other than HiddenObject,
                    // turns m_changeFrog back on.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);

                        m_starBuildingButton.transform.parent = m_topPanel.transform;
                        m_starBuildingButton.transform.SetAsFirstSibling();

                        ClosePanelTutorial();

                        if (m_currentType == ProgresType.HiddenObject)
                        {
                        }
                        else
                        {
                            m_changeFrog.interactable = true;
                        }
                    }, false, 1);
                    // The button is reparented onto this panel and put last only after
                    // InitTutorialPanel has returned, which keeps it drawn after its new siblings
                    // while the message is visible.
                    m_starBuildingButton.transform.parent = transform;
                    m_starBuildingButton.transform.SetAsLastSibling();
                }
            }

            // Step 1 does for m_puzzlePanelRight what steps 4 and 20 do for the star building
            // button. The panel is activated, pushed to z -6500 and lifted under this panel while
            // the top message is shown, and step 32 repeats the same reparenting.
            if (tutorialStep == 1)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    // The puzzle panel is forced active before it is moved, so the repositioning
                    // and reparenting below act on an object that is shown.
                    m_puzzlePanelRight.gameObject.SetActive(true);
                    m_puzzlePanelRight.transform.localPosition = new Vector3(m_puzzlePanelRight.transform.localPosition.x,
                        m_puzzlePanelRight.transform.localPosition.y, -6500);
                    // Only reload and star building are locked here, and the menu button stays
                    // usable. The callback does not turn these two back on. It only writes the
                    // flag, moves the panel back and sets m_changeFrog.
                    m_buttonReload.interactable = false;
                    m_starBuildingButton.interactable = false;
                    // This passes true and 8 after the callback, where steps 4 and 20 pass false
                    // and 1. The callback puts m_puzzlePanelRight back under m_topPanel as its
                    // first child after the flag is written.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);

                        m_puzzlePanelRight.transform.parent = m_topPanel.transform;
                        m_puzzlePanelRight.transform.SetAsFirstSibling();

                        ClosePanelTutorial();

                        if (m_currentType == ProgresType.HiddenObject)
                        {
                        }
                        else
                        {
                            m_changeFrog.interactable = true;
                        }
                    }, true, 8);
                    // As with the star building button, the reparenting to this panel and
                    // SetAsLastSibling happen after InitTutorialPanel, and the callback reverses
                    // them.
                    m_puzzlePanelRight.transform.parent = transform;
                    m_puzzlePanelRight.transform.SetAsLastSibling();
                }
            }

            // Step 32 repeats step 1 for m_puzzlePanelRight. Before the message it also turns on
            // the three puzzle buttons, so the player can use them while the panel is raised.
            if (tutorialStep == 32)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_puzzlePanelRight.gameObject.SetActive(true);
                    m_puzzlePanelRight.transform.localPosition = new Vector3(m_puzzlePanelRight.transform.localPosition.x,
                        m_puzzlePanelRight.transform.localPosition.y, -6500);
                    // The closed, opened and map puzzle buttons are enabled, and menu, reload and
                    // star building are locked. The callback below changes none of these six
                    // buttons back.
                    m_puzzleClosedButton.interactable = true;
                    m_puzzleOpenedButton.interactable = true;
                    m_puzzleMapButton.interactable = true;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;
                    m_starBuildingButton.interactable = false;
                    // The callback writes TUTORIAL_STEP_NUMBER + 32, returns m_puzzlePanelRight to
                    // the start of m_topPanel's children, closes the panel and turns m_changeFrog
                    // on outside HiddenObject mode.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);

                        m_puzzlePanelRight.transform.parent = m_topPanel.transform;
                        m_puzzlePanelRight.transform.SetAsFirstSibling();

                        ClosePanelTutorial();

                        if (m_currentType == ProgresType.HiddenObject)
                        {
                        }
                        else
                        {
                            m_changeFrog.interactable = true;
                        }
                    }, true, 8);
                    // The panel is lifted under this panel's transform and put last, as in step 1,
                    // and the callback reverses this when the message finishes.
                    m_puzzlePanelRight.transform.parent = transform;
                    m_puzzlePanelRight.transform.SetAsLastSibling();
                }
            }

            // Step 5 has no HasKey guard, so it runs on every call with this number. It also
            // ignores the texts argument and shows its own single sentence instead.
            if (tutorialStep == 5)
            {
                // This fixed sentence is the only message shown for step 5, whatever the caller
                // passed in texts.
                string text = "The cursed Frog Prince also has a story of his own to tell. Why don't we go check it out?";

                ShowTutorialWindow window = ShowTutorialWindow.Top;

                // InitTutorialPanel takes a list, so the single sentence is wrapped in a
                // one-element list.
                List<string> list = new List<string>();
                list.Add(text);

                // The callback writes 1 under TUTORIAL_STEP_NUMBER + 5, which is the same key the
                // other steps build from tutorialStep, since tutorialStep is 5 here. It then
                // closes the panel and re-enables nothing.
                InitTutorialPanel(window, list, () =>
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 5,
                            1);

                    ClosePanelTutorial();
                }, false, 1);

                // After InitTutorialPanel has set up the message, m_tutorialPanel is moved to the
                // end of its parent's children so it draws after them.
                m_tutorialPanel.transform.SetAsLastSibling();

                // Only in HiddenObject mode is the frog button moved under this panel, pushed to z
                // -6500, put last and enabled. It is placed last after m_tutorialPanel, so where
                // they share a parent the button stays clickable above the message. Nothing in
                // this block moves it back.
                if (m_currentType == ProgresType.HiddenObject)
                {
                    m_changeFrog.transform.parent = transform;
                    m_changeFrog.transform.localPosition = new Vector3(m_changeFrog.transform.localPosition.x,
                        m_changeFrog.transform.localPosition.y, -6500);
                    m_changeFrog.transform.SetAsLastSibling();
                    m_changeFrog.interactable = true;
                }

                // Reload is turned on here right away, outside the callback, so it is usable while
                // the step 5 message is still showing.
                m_buttonReload.interactable = true;

                // OnSetTutorialStep is raised straight after the panel is set up, not when it
                // closes. Listeners therefore run while the step 5 message is still showing.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTutorialStep();
            }

            // Step 6 has no HasKey guard and writes its flag before showing the message. The step
            // is therefore recorded as done even if the message is never finished, and the
            // callback writes the same value again.
            if (tutorialStep == 6)
            {
                // These three buttons stay locked only while the bottom message is up, and the
                // callback sets all three back to true.
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                // This flag is written before InitTutorialPanel is called, so any check made
                // during the message already sees step 6 as done.
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                        1);
                // This is the only early step that shows its message at the bottom. The callback
                // restores the three buttons, rewrites the flag and closes the panel.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    ClosePanelTutorial();
                }, true, 1);

                // In HiddenObject mode the frog button is enabled and moved under this panel as
                // its last child, without the z change used in step 5. Other modes leave it as it
                // is.
                if (m_currentType == ProgresType.HiddenObject)
                {
                    m_changeFrog.interactable = true;
                    m_changeFrog.transform.parent = transform;
                    m_changeFrog.transform.SetAsLastSibling();
                }
            }

            // Step 50 locks the three main buttons and shows a bottom message once. Its callback
            // only writes the flag and raises OnSetTutorialStep. It neither closes the panel nor
            // turns the buttons back on.
            if (tutorialStep == 50)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Only false is passed after the callback, so the int and second bool
                    // arguments that other steps pass are left to InitTutorialPanel's defaults.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);

                        // OnSetTutorialStep is raised after the flag is written, so anything it
                        // starts sees step 50 as done. Closing the panel and unlocking the buttons
                        // are left to code outside this block.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTutorialStep();
                    }, false);
                }
            }


            // Step 51 has no guard and writes no flag. Its callback only turns on the same three
            // buttons that step 50 locks, and it does not call ClosePanelTutorial.
            if (tutorialStep == 51)
            {
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                }, true);
            }

            // Step 10 chains two messages. The bottom message with texts comes first, and its
            // callback opens a second, top message. Only the second callback restores the buttons,
            // writes the flag and closes the panel, so step 10 counts as done only after both
            // messages have run.
            if (tutorialStep == 10)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                // m_buttonHint is a GameObject that is activated here. Below, it is raised above
                // the messages so the player can use it during this step.
                m_buttonHint.SetActive(true);
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    // This nested call replaces the first message with a fixed one-sentence
                    // message at the top. It does not depend on texts, so texts only controls the
                    // first of the two messages.
                    InitTutorialPanel(ShowTutorialWindow.Top, new List<string>
                    {
                        "I know one spell, it will help you to find pairs of objects if you get stuck, here, click on this button"
                    }, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        // The step 10 flag is written only in this inner callback. If the first
                        // message finishes but the second does not, the key stays absent.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();

                    }, true);
                }, true, 5);
                // The hint button is moved under this panel, set to z -6500 with x and y kept, and
                // put last. This runs once, right after the first InitTutorialPanel call and not
                // after the nested one, and nothing in this method moves it back.
                m_buttonHint.transform.parent = transform;
                m_buttonHint.transform.localPosition =
                    new Vector3(m_buttonHint.transform.localPosition.x, m_buttonHint.transform.localPosition.y, -6500);
                m_buttonHint.transform.SetAsLastSibling();
            }


            // Step 11 is the basic unguarded pattern. It locks the three main buttons and shows a
            // bottom message, and the callback restores them, writes the flag and closes the
            // panel.
            if (tutorialStep == 11)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                // With no HasKey check, this message appears on every call with step 11, even
                // after the flag has been written.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    ClosePanelTutorial();

                }, true);
            }

            // Step 12 has the same body as step 11 apart from the key, so the two can be changed
            // together.
            if (tutorialStep == 12)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                // As in step 11, the callback re-enables the three buttons before writing the flag
                // and closing the panel.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    ClosePanelTutorial();

                }, true);
            }

            // Step 14 also locks the four star screen buttons: deck, map, main menu and buy. The
            // callback unlocks all seven buttons, so nothing is left locked when it ends.
            if (tutorialStep == 14)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_deckButton.interactable = false;
                m_starMapButton.interactable = false;
                m_starMainMenuButton.interactable = false;
                m_starBuyButton.interactable = false;


                // The callback order is restore buttons, write flag, OnCloseStep,
                // ClosePanelTutorial, OnShowSBTutorial. The follow-up event comes after the close,
                // so whatever it shows starts once this panel's message is gone.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    m_deckButton.interactable = true;
                    m_starMapButton.interactable = true;
                    m_starMainMenuButton.interactable = true;
                    m_starBuyButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowSBTutorial();

                }, true, -1, true);
            }

            // Step 18 locks the star screen buttons and the two scroll arrows, and the callback
            // unlocks every one of them. m_starBuyButton is not touched by this step.
            if (tutorialStep == 18)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_deckButton.interactable = false;
                m_starMapButton.interactable = false;
                m_starMainMenuButton.interactable = false;
                m_leftScrol.interactable = false;
                m_rightScrol.interactable = false;

                // The callback restores the eight buttons locked above, writes the flag and closes
                // the panel. It raises no EventHolder event.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;
                    m_deckButton.interactable = true;
                    m_starMapButton.interactable = true;
                    m_starMainMenuButton.interactable = true;
                    m_leftScrol.interactable = true;
                    m_rightScrol.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    ClosePanelTutorial();

                }, true, 2);
                // These two SetAsLastSibling calls run after InitTutorialPanel and their order
                // matters. Each call moves its object to the end of its own parent's children, so
                // where both share a parent, m_starBuildingPanel ends up after
                // m_tutorialPanelObject and draws over it.
                m_tutorialPanelObject.transform.SetAsLastSibling();
                m_starBuildingPanel.transform.SetAsLastSibling();
            }

            // Step 21 is step 18 with one change: m_starBuyButton is turned on before the message
            // so the player can press it, and the callback leaves it on.
            if (tutorialStep == 21)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_deckButton.interactable = false;
                m_starMapButton.interactable = false;
                m_starMainMenuButton.interactable = false;
                m_leftScrol.interactable = false;
                m_rightScrol.interactable = false;
                m_starBuyButton.interactable = true;

                // Like step 18, this passes true and 2 and restores the same eight buttons. The
                // buy button is not in that list because it was never locked here.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;
                    m_deckButton.interactable = true;
                    m_starMapButton.interactable = true;
                    m_starMainMenuButton.interactable = true;
                    m_leftScrol.interactable = true;
                    m_rightScrol.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    ClosePanelTutorial();

                }, true, 2);
                // As in step 18, the tutorial panel object is put last first and the star building
                // panel second, so the star building panel ends up after it.
                m_tutorialPanelObject.transform.SetAsLastSibling();
                m_starBuildingPanel.transform.SetAsLastSibling();
            }


            // Step 16 locks most of the star screen but enables m_starMapButton, which is the
            // control this step is about. It has no guard, and step 23 is the same block.
            if (tutorialStep == 16)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_starMainMenuButton.interactable = false;
                // The map button is set to true before the message and again in the callback, so
                // it stays usable throughout.
                m_starMapButton.interactable = true;
                m_deckButton.interactable = false;
                m_starBuyButton.interactable = false;

                // The callback turns the locked buttons back on except m_deckButton, which it does
                // not touch. Then it writes the flag, raises OnCloseStep and closes the panel, in
                // that order.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;
                    m_starMainMenuButton.interactable = true;
                    m_starMapButton.interactable = true;
                    m_starBuyButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                }, true, 1);
            }

            // Step 23 has the same body as step 16, so changes to one normally apply to the other.
            if (tutorialStep == 23)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_starMainMenuButton.interactable = false;
                m_starMapButton.interactable = true;
                m_deckButton.interactable = false;
                m_starBuyButton.interactable = false;

                // As in step 16, the callback leaves m_deckButton as set before the message and
                // restores the other locked buttons.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;
                    m_starMainMenuButton.interactable = true;
                    m_starMapButton.interactable = true;
                    m_starBuyButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                }, true, 1);
            }


            // Step 24 locks the main buttons and the puzzle map button. When it finishes, it hands
            // over to a separate puzzle tutorial through OnShowPuzzleTutorial.
            if (tutorialStep == 24)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_puzzleMapButton.interactable = false;
                // The callback sets m_starBuildingButton to false again instead of restoring it,
                // so star building stays locked after this step as far as this method goes. Menu,
                // reload and the puzzle map button are turned back on.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    m_puzzleMapButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();

                    // This event is raised after ClosePanelTutorial, so the puzzle tutorial starts
                    // once this message has been removed.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowPuzzleTutorial();

                }, true, -1, true);
            }

            // Step 25 is step 24 without the follow-up event, with the message at the bottom and
            // true, 5 as extra arguments.
            if (tutorialStep == 25)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_puzzleMapButton.interactable = false;

                // Star building again stays locked after the callback, while menu, reload and the
                // puzzle map button are turned on.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    m_puzzleMapButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                }, true, 5);
            }
            // Step 26 leaves the puzzle map button usable during the message and unlocks star
            // building, menu and reload when it ends, which undoes the star building lock left by
            // steps 24 and 25.
            if (tutorialStep == 26)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_puzzleMapButton.interactable = true;

                // The callback writes the flag, raises OnCloseStep and closes the panel. The
                // puzzle map button is not touched again because it was already on.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                }, true, 2);
            }
            // Step 27 locks the puzzle map and closed puzzle buttons on top of the main three. The
            // callback turns the closed button back on but not the map button.
            if (tutorialStep == 27)
            {
                m_starBuildingButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_puzzleMapButton.interactable = false;
                m_puzzleClosedButton.interactable = false;

                // The extra arguments are true and 9, and the restore, write, OnCloseStep, close
                // order is the same as in the other star and puzzle steps.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;
                    m_puzzleClosedButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                }, true, 9);
            }
            // Step 28 changes no buttons and has no guard. It only shows the top message, and its
            // callback writes the flag, raises OnCloseStep and closes the panel.
            if (tutorialStep == 28)
            {
                // This passes false, 9, true after the callback, where most steps pass true as the
                // first of these.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                }, false, 9, true);
            }
            // Step 29 is a third copy of the step 4 and step 20 block, guarded by
            // TUTORIAL_STEP_NUMBER + 29.
            if (tutorialStep == 29)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    if (m_currentType == ProgresType.HiddenObject)
                    {
                        m_changeWitch.interactable = false;
                    }
                    else
                    {
                        m_changeFrog.interactable = false;
                    }

                    // This gives the star building button the same treatment as in step 4: active,
                    // z -6500 and clickable, while reload is locked.
                    m_starBuildingButton.gameObject.SetActive(true);
                    m_starBuildingButton.transform.localPosition = new Vector3(m_starBuildingButton.transform.localPosition.x,
                        m_starBuildingButton.transform.localPosition.y, -6500);
                    m_starBuildingButton.interactable = true;
                    m_buttonReload.interactable = false;
                    // The callback writes the step 29 flag, returns the button to the start of
                    // m_topPanel's children, closes the panel and re-enables m_changeFrog outside
                    // HiddenObject mode.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);

                        m_starBuildingButton.transform.parent = m_topPanel.transform;
                        m_starBuildingButton.transform.SetAsFirstSibling();

                        ClosePanelTutorial();

                        if (m_currentType == ProgresType.HiddenObject)
                        {
                        }
                        else
                        {
                            m_changeFrog.interactable = true;
                        }
                    }, false, 1);
                    // The button is lifted under this panel and put last only after
                    // InitTutorialPanel, and the callback reverses it.
                    m_starBuildingButton.transform.parent = transform;
                    m_starBuildingButton.transform.SetAsLastSibling();
                }
            }

            // Step 30 locks main menu, map and buy on the star screen but turns the deck button
            // on, because the deck is what this step points at. It does not lock star building,
            // menu or reload beforehand.
            if (tutorialStep == 30)
            {
                m_starMainMenuButton.interactable = false;
                m_starMapButton.interactable = false;
                m_starBuyButton.interactable = false;

                m_deckButton.interactable = true;


                // Even though they were not locked in this block, the callback also sets star
                // building, menu and reload to true, so they end up usable whatever state they
                // were in before.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    m_starMainMenuButton.interactable = true;
                    m_starMapButton.interactable = true;
                    m_starBuyButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();

                }, true, 10);
            }

            // Step 31 locks nothing and has no guard. Its callback turns on every button this file
            // handles on the star screen, including m_cabinButton, which no other step touches,
            // and then writes the flag and closes the panel.
            if (tutorialStep == 31)
            {
                // This passes false, -1, true after the callback, the same shape as the first-time
                // steps 14 and 24 but with false as the first value.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    m_starBuildingButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    m_starMainMenuButton.interactable = true;
                    m_starMapButton.interactable = true;
                    m_starBuyButton.interactable = true;
                    m_deckButton.interactable = true;
                    m_cabinButton.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                            1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();

                }, false, -1, true);
            }

            // Step 101 has two conditions. The key must be absent and the current level's
            // LevelNumber must be 4. On any other level the block does nothing and writes no flag,
            // so the step can still show on level 4 later.
            if (tutorialStep == 101)
            {

                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    if (m_currentLevelModel.LevelNumber == 4)
                    {
                        m_starBuildingButton.interactable = false;
                        m_buttonMenu.interactable = false;
                        m_buttonReload.interactable = false;

                        // The callback restores the three main buttons, writes the flag, closes
                        // the panel, raises OnCloseStep and then calls OnShowMatchThreeTutorial
                        // with null. Steps 102, 108 and 109 end the same way.
                        InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                        {
                            m_starBuildingButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                    1);
                            ClosePanelTutorial();
                            // From here on the steps call ClosePanelTutorial before OnCloseStep,
                            // which is the reverse of steps 14 to 31. Listeners of OnCloseStep in
                            // these steps therefore run after the panel is closed.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();



                            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null);

                        }, true, -1);
                    }

                }
            }

            // Step 102 is step 101 without the level check. It runs on any level while its key is
            // absent.
            if (tutorialStep == 102)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        // The match-three tutorial is started only after the flag is stored and
                        // the panel is closed.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null);

                    }, true, -1);
                }

            }

            // Step 103 opens the else-if chain that runs through step 137. Its callback marks both
            // 103 and 104 as done.
            if (tutorialStep == 103)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        // The keys are built from the literals 103 and 104 instead of
                        // tutorialStep. Writing 104 here means a later call with step 104 finds
                        // HasKey true and shows nothing, so finishing 103 skips 104.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(
                                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103, 1);
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(
                                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 104, 1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        // This is the usual ending for the match-three steps from here on. After
                        // the panel closes and OnCloseStep is raised,
                        // OnStartCheckForPotentialMatches is raised so that play on the board can
                        // resume.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }
            }
            else if (tutorialStep == 104)
            {
                // Step 104 is only reached if step 103 did not already write its key. It then
                // shows its own bottom message and writes only 104.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        // The literal 104 equals tutorialStep in this branch, so the key is the
                        // same one the guard tests.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 104,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }
            }

            else if (tutorialStep == 105)
            {
                // Step 105 shows a top message with false, 3, true and then raises m_bottomPanel
                // over the tutorial panel object.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                          Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        // The key uses the literal 105, which is the same as tutorialStep here.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(
                                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 105, 1);
                        ClosePanelTutorial();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // After the panel is set up, m_tutorialPanelObject is put last and then
                    // m_bottomPanel is put last. Where both share a parent, the bottom panel ends
                    // up after the tutorial panel object and draws over it. Several later steps
                    // end the same way.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }


            }

            else if (tutorialStep == 106)
            {


                // Step 106 works like step 103 for the next pair of numbers. Finishing it marks
                // 106 and 107, so a later call with 107 is skipped by its guard.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        // Both keys are written before the panel closes. The pair is 106 and 107,
                        // so 107's own message only appears if 107 is requested before 106 has
                        // finished.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106, 1);
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107, 1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }


            }
            else if (tutorialStep == 107)
            {


                // Step 107 writes only its own key and ends with OnStartCheckForPotentialMatches,
                // like step 104.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }


            }
            else if (tutorialStep == 108)
            {

                // Step 108 follows the plain guarded pattern but ends by calling
                // OnShowMatchThreeTutorial(null) instead of restarting the match check.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        // Like steps 101 and 102, this hands over to the match-three tutorial
                        // after the panel closes.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null);

                    }, true, -1);

                }


            }
            else if (tutorialStep == 109)
            {

                // Step 109 shows a top message with false, 4, true, hands over to the match-three
                // tutorial when it finishes, and raises m_bottomPanel afterwards.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;



                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null);

                    }, false, 4, true);

                    // As in step 105, the tutorial panel object goes last and then the bottom
                    // panel goes last, so the bottom panel ends after it.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 110)
            {
                // Step 110 uses a bottom message with true, -1 and also raises m_bottomPanel over
                // the tutorial panel object once the message is set up.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                    // This ordering matches step 105. It is done after InitTutorialPanel returns,
                    // so it applies to the objects as that call left them.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }

            }
            else if (tutorialStep == 111)
            {

                // Step 111 is the plain guarded match-three pattern: lock three buttons, show a
                // bottom message, then restore, flag, close, OnCloseStep and restart the match
                // check.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                    
                }


            }
            else if (tutorialStep == 112)
            {
                // Step 112 has the same body as step 111 apart from the key.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                    
                }


            }
            else if (tutorialStep == 113)
            {
                // Step 113 shows a top message with true, 3, true, where the other top steps with
                // a 3 pass false first. It then raises m_bottomPanel.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, 3, true);

                    // The tutorial panel object is put last and then the bottom panel, the same
                    // order as in step 105.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }

            }
            else if (tutorialStep == 114)
            {
                // Step 114 writes a marker to the Unity console when it passes the guard, and so
                // do steps 115 to 137. It then follows the guarded pattern with a bottom message
                // and false, 5, false.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("114!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 5, false);

                    // Even though the message is at the bottom, m_bottomPanel is still moved after
                    // the tutorial panel object.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }

            }
            else if (tutorialStep == 115)
            {
                // Step 115 is the plain guarded match-three pattern with a bottom message and
                // true, -1.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("115!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);


                }
            }
            else if (tutorialStep == 1151)
            {
                // 1151 is a separate step number with its own key, TUTORIAL_STEP_NUMBER + 1151.
                // Where it sits in the chain does not matter, because each branch tests for
                // equality.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("1151!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // This is the same as step 115 except for a trailing true, and no panels are
                    // reordered afterwards.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1, true);


                }
            }
            else if (tutorialStep == 116)
            {

                // Step 116 is the plain guarded match-three pattern with a bottom message.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("116!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);


                }
            }
            else if (tutorialStep == 117)
            {

                // Step 117 shows a top message with false, 3, true. Unlike steps 105, 120 and the
                // others with these arguments, it does not reorder m_tutorialPanelObject or
                // m_bottomPanel afterwards.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("117!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);


                }
            }
            else if (tutorialStep == 118)
            {

                // Step 118 is the plain guarded bottom-message pattern, ending with
                // OnStartCheckForPotentialMatches.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("118!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);
                }
            }
            else if (tutorialStep == 119)
            {

                // Step 119 has the same body as step 118 apart from the key.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("119!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                    }, true, -1);
                }
            }

            else if (tutorialStep == 120)
            {

                // Step 120 is a top-message step with false, 3, true, followed by the bottom panel
                // being raised over the tutorial panel object.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("120!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // The same two-call ordering as in step 105 leaves m_bottomPanel after
                    // m_tutorialPanelObject.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }


            }

            else if (tutorialStep == 121)
            {

                // Step 121 is the plain guarded bottom-message pattern.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("121!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);
                }


            }
            else if (tutorialStep == 122)
            {

                // Step 122 repeats step 121 with its own key.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("122!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);
                }

            }
            else if (tutorialStep == 123)
            {

                // Step 123 is a top message with false, 3, true and the bottom panel raised
                // afterwards, the same as step 120.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("123!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // The tutorial panel object goes last first and the bottom panel second, so
                    // the bottom panel ends up after it.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }


            }

            else if (tutorialStep == 124)
            {

                // Step 124 is the plain guarded bottom-message pattern.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("124!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }
            }


            else if (tutorialStep == 125)
            {

                // Step 125 repeats step 124 with its own key.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("125!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }
            }


            else if (tutorialStep == 126)
            {

                // Step 126 is a top message with false, 3, true and the bottom panel raised
                // afterwards.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("126!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // This is the same reordering as in step 105, run after InitTutorialPanel.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }


            }

            else if (tutorialStep == 127)
            {

                // Step 127 is the plain guarded bottom-message pattern.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("127!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }
            }
            else if (tutorialStep == 128)
            {
                // Step 128 repeats step 127 with its own key.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("128!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);
                }
            }
            else if (tutorialStep == 129)
            {

                // Step 129 is a top message with false, 3, true and the bottom panel raised
                // afterwards.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("129!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // The bottom panel is put last after the tutorial panel object, as in the
                    // other steps that use these arguments.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }


            }

            else if (tutorialStep == 130)
            {

                // Step 130 shows a top message but passes true, -1, the arguments the bottom steps
                // use, and it does not reorder any panels.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("130!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }


            }

            else if (tutorialStep == 131)
            {

                // Step 131 is the plain guarded bottom-message pattern.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("131!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }
            }


            else if (tutorialStep == 132)
            {

                // Step 132 is a top message with false, 3, true and the bottom panel raised
                // afterwards.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("132!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // This is the same two-step reordering as in step 105.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }


            }
            else if (tutorialStep == 133)
            {

                // Step 133 is the plain guarded bottom-message pattern.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("133!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }
            }


            else if (tutorialStep == 134)
            {

                // Step 134 repeats step 133 with its own key.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("134!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }


            }

            else if (tutorialStep == 135)
            {

                // Step 135 is a top message with false, 3, true and the bottom panel raised
                // afterwards.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("135!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // The tutorial panel object is put last and then the bottom panel, so the
                    // bottom panel ends up after it.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }


            }

            else if (tutorialStep == 136)
            {
                // Step 136 is the plain guarded bottom-message pattern.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("136!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1);

                }


            }

            else if(tutorialStep==137)
            {
                // Step 137 is the last branch of the chain. It is a top message with false, 3,
                // true and the bottom panel raised afterwards. Any larger step number, apart from
                // 1151, matches no branch and leaves the panel unchanged.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("137!");
                    m_starBuildingButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuildingButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                            Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep,
                                1);
                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);

                    // The final reordering matches step 105 and leaves m_bottomPanel after
                    // m_tutorialPanelObject while the message is up.
                    m_tutorialPanelObject.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
        }
    }
}
