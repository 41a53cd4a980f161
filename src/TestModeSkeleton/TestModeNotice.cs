/*
 * Shows a modal notice panel in one of three modes: message only, a waiting message with animated
 * dots, or a Yes/No question answered with test-mode input. Each public Start… method passes a
 * tagged message and a colour to Set. Set localizes the message, shows or hides the body and the
 * answer line, resets the answer to NoAnswer with the cursor on No, and then runs the optional
 * callback. In Selectable mode, Update toggles the cursor on IsYesOrNo. On IsMenuExecute it stores
 * DecidedAnswer and falls back to None, while the panel stays visible.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TestModeSkeleton.TestModeExtensions;

namespace TestModeSkeleton
{
    public class TestModeNotice : MonoBehaviour
    {
        [SerializeField, Tooltip("本体")]
        private GameObject bodyObject = default;

        [SerializeField, Tooltip("メッセージ部分")]
        private UnityEngine.UI.Text messageText = default;

        [SerializeField, Tooltip("'Yes / No'部分")]
        private UnityEngine.UI.Text answerText = default;

        private enum Type
        {
            None,
            Selectable,
            OnlyMessage,
            Waiting,
        };

        /// <summary>
        /// Only Set changes the panel's visibility, so after an answer Update can switch to None
        /// while the body is still shown.
        /// </summary>
        Type type = Type.None;

        public enum Answer
        {
            NoAnswer,
            No,
            Yes,
        }

        /// <summary>
        /// Every Set puts the highlight back on No, so confirming at once answers No.
        /// </summary>
        Answer cursor = Answer.No;
        public Answer DecidedAnswer { get; private set; }

        /// <summary>
        /// Holds the translated message captured in Set, so the waiting animation can append dots
        /// each frame without translating again.
        /// </summary>
        string setMessage = "";


        void Update()
        {
            if (type == Type.Selectable)
            {
                if (SingletonBehaviour<TestModeInput>.Instance.IsYesOrNo())
                {
                    // Only Yes and No alternate here, because Set always starts the cursor on No.
                    switch (cursor)
                    {
                        case Answer.No:
                            cursor = Answer.Yes;
                            break;
                        case Answer.Yes:
                            cursor = Answer.No;
                            break;
                    }

                    SetColor(cursor);
                }
                else if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExecute())
                {
                    DecidedAnswer = cursor;
                    type = Type.None;
                }
            }
            else if (type == Type.Waiting)
            {
                // Builds five strings of n dots followed by 4 - n spaces. For n = 2 that is two
                // dots and two spaces, so every frame appends exactly four characters and the
                // message width stays the same.
                var elementStrings
                  = Enumerable.Range(0, 5)
                    .Select(n => (new string('.', n) + new string(' ', 5 - n - 1)));
                // Time.time * 3 moves three steps per second. At Time.time 2.5 the index is 7 % 5
                // = 2, which shows two dots, and the cycle repeats every 5/3 seconds.
                int index = (int)(Time.time * 3) % elementStrings.Count();
                messageText.text = setMessage + elementStrings.ElementAtOrDefault(index);
            }
        }


        /// <summary>
        /// The four confirmation prompts and StartSure use Selectable mode. The callback runs as
        /// soon as the panel is set, not when an answer is chosen.
        /// </summary>
        public void StartSaveOrNot(UnityAction action = null)
        {
            this.Set(Type.Selectable, $"<l>YOU HAVE NOT SAVED YET. SAVE CHANGES NOW?</l>", Color.white, action);
        }

        public void StartSetOrNot(UnityAction action = null)
        {
            this.Set(Type.Selectable, $"<l>YOU HAVE NOT SET YET. SET CHANGES NOW?</l>", Color.white, action);
        }

        public void StartAllFactorySettingsOrNot(UnityAction action = null)
        {
            this.Set(Type.Selectable, "<l>DO YOU WANT ALL FACTORY SETTINGS?</l>", Color.white, action);
        }

        public void StartDataClearOrNot(UnityAction action = null)
        {
            this.Set(Type.Selectable, "<l>DO YOU WANT TO CLEAR ALL DATA?</l>", Color.white, action);
        }


        public void StartSure() => this.Set(Type.Selectable, "<l>SURE?</l>", Color.white);




        public void StartNoModification() => this.Set(Type.OnlyMessage, "<l>NO MODIFICATION</l>", Color.white);

        public void StartNotCleared() => this.Set(Type.OnlyMessage, "<l>NOT CLEARED</l>", Color.white);

        public void StartNotSet() => this.Set(Type.OnlyMessage, "<l>NOT SET</l>", Color.white);

        public void StartEAmusementPassOn() => this.Set(Type.OnlyMessage, "<l>PLEASE SCAN e-amusement pass ON THE READER</l>", Color.white);

        public void StartConfirmed() => this.Set(Type.OnlyMessage, "<l>CONFIRMED</l>", Color.white);



        public void StartInputPassWordNumber() => this.Set(Type.OnlyMessage, "<l>PLEASE ENTER PASSWORD</l>", Color.white);

        public void StartErrorAuthAccount() => this.Set(Type.OnlyMessage, "<l>INCORRECT ENTER PASSWORD</l>", Color.white);

        public void StartInputPassWord() => this.Set(Type.OnlyMessage, "<l>ENTER PASSWORD</l>", Color.white);

        public void StartChangingPassWord() => this.Set(Type.OnlyMessage, "<l>CHANGE PASSWORD</l>", Color.white);

        public void StartWrongConfirmationPassWord() => this.Set(Type.OnlyMessage, "<l>CONFIRMATION PASSWORD IS INCORRECT</l>", Color.white);

        public void StartNotChangePassWord() => this.Set(Type.OnlyMessage, "<l>NO CHANGING PASSWORD</l>", Color.white);

        public void StartPaseliBootUpDelay() => this.Set(Type.OnlyMessage, "<l>PASELI IS STARTING UP</l>", Color.white);

        public void StartCardIsNotRegistered() => this.Set(Type.OnlyMessage, "<l>CARD IS NOT REGISTERED</l>", Color.white);

        public void StartErrorMoneyWithDraw() => this.Set(Type.OnlyMessage, "<l>MONEY WITHDRAWAL ERROR</l>", Color.white);

        public void StartChangedPassWord() => this.Set(Type.OnlyMessage, "<l>PASSWORD RESET</l>", Color.white);

        public void StartWrongPassWord() => this.Set(Type.OnlyMessage, "<l>INCORRECT PASSWORD</l>", Color.white);

        public void StartUnExpectedPassWordError() => this.Set(Type.OnlyMessage, "<l>UNABLE TO RESET PASSWORD</l>", Color.white);



        public void StartPaseliNotAvailable() => this.Set(Type.OnlyMessage, "<l>PASELI UNAVAILABLE</l>", Color.white);

        public void StartPaseliMaintenance() => this.Set(Type.OnlyMessage, "<l>CURRENTLY UNDER MAINTENANCE. PASELI UNAVAILABLE. </l>", Color.white);

        public void StartPaseliUnExpectedError() => this.Set(Type.OnlyMessage, "<l>CANNOT ACCESS PASELI DATA</l>", Color.white);

        public void StartPaseliErrorTryAgain() => this.Set(Type.OnlyMessage, "<l>UNABLE TO ACCESS PASELI DATA AT THIS MOMENT. PLEASE TRY AGAIN LATER</l>", Color.white);





        public void StartAbort() => this.Set(Type.OnlyMessage, "<l>ABORTED</l>", Color.red);

        public void StartNowErasing() => this.Set(Type.OnlyMessage, "<l>NOW ERASING</l>", Color.red);

        public void StartNowSaving() => this.Set(Type.OnlyMessage, "<l>NOW SAVING</l>", Color.red);

        public void StartCompleted() => this.Set(Type.OnlyMessage, "<l>COMPLETED</l>", Color.red);

        public void StartCheckAllItems(UnityAction action = null) => this.Set(Type.OnlyMessage, "<l>CHECK ALL ITEMS BEFORE OPERATION.</l>", Color.red, action);

        public void StartInitializingAndReboot() => this.Set(Type.OnlyMessage, "<l>INITALIZING THE BACKUP DATA COMPLETE. PLEASE TURN OFF THE SWITCH AND REBOOT.</l>", Color.red);

        public void StartFirstSetClock(UnityAction action = null) => this.Set(Type.OnlyMessage, "<l>FIRST, SET THE CLOCK. \"CLOCK\" ITEM IS IN MAIN MENU.</l>", Color.red, action);

        /// <summary>
        /// The number is appended outside the tag, so only the label is localized and the value is
        /// shown as it is.
        /// </summary>
        public void StartSetExtraPaseli(int extraPaseli, UnityAction action = null) => this.Set(Type.OnlyMessage, $"<l>SET EXTRA PASELI</l> {extraPaseli}", Color.red, action);


        public void StartConfirming() => this.Set(Type.Waiting, "<l>BEING VERIFIED</l>", Color.white);

        public void StartWaiting() => this.Set(Type.Waiting, "<l>PLEASE WAIT A MOMENT</l>", Color.white);

        /// <summary>
        /// Hides the panel by switching to None with an empty message, which also resets
        /// DecidedAnswer to NoAnswer.
        /// </summary>
        public void Stop(UnityAction action = null) => this.Set(Type.None, "", Color.white, action);


        private void Set(
            Type type, string message, Color color,
            UnityAction action = null
        )
        {
            this.type = type;
            this.bodyObject.SetActive(type != Type.None);

            this.messageText.SetLocalizedText(message);
            this.messageText.color = color;
            // Read back after SetLocalizedText, so setMessage holds the translated text rather
            // than the tagged source.
            this.setMessage = messageText.text;

            this.answerText.gameObject.SetActive(type == Type.Selectable);
            this.DecidedAnswer = Answer.NoAnswer;
            this.cursor = Answer.No;
            this.SetColor(this.cursor);

            action?.Invoke();
        }


        /// <summary>
        /// Rebuilds the whole Yes/No line with rich-text colours, red for the highlighted answer
        /// and white for the other. With the cursor on Yes, YES is wrapped in &lt;color=red&gt; and
        /// NO in &lt;color=white&gt;.
        /// </summary>
        private void SetColor(Answer answer)
        {
            System.Func<Answer, string> f = c => c == answer ? "red" : "white";
            this.answerText.SetLocalizedText
                ($"<color={f.Invoke(Answer.Yes)}><l>YES</l></color>   /   <color={f.Invoke(Answer.No)}><l>NO</l></color>");
        }
    }
}
