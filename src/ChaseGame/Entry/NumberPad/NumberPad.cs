/*
 * Runs a four-digit keypad whose ten number plates are shuffled into one of fourteen fixed
 * layouts. Awake records where each labelled plate sits in the scene. The layout methods later
 * move plates onto those recorded spots according to one row of PlatePattern. Start shuffles once,
 * subscribes SetInput to every plate and clears the input. Each press then fills the next empty
 * slot of m_passCode, plays a sound and raises the push event that listeners added through
 * SubscribePushButton receive. Callers read the entry through IsComplete, GetDigitInputted,
 * GetInputString and GetInputIntArray.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame.Entry.NumberPad
{
    /// <summary>
    /// テンキーメソッドを結ぶクラス    
    /// </summary>
    public class NumberPad : MonoBehaviour
    {
        /// <summary>
        /// テンキーの種類
        /// </summary>
        public int Pattern { get; protected set; }
        /// <summary>
        /// ナンバープレート配置情報
        /// </summary>
        [SerializeField]
        NumberPlate[] numberPlates;
        /// <summary>
        /// クリアボタン配置情報
        /// </summary>
        [SerializeField]
        NumberPlate clearButtonPlate;
        /// <summary>
        /// 入力が無いとき
        /// </summary>
        const int nonInput = -1;
        /// <summary>
        /// テンキーを4桁として
        /// </summary>
        const int InputDigitNum = 4;
        /// <summary>
        /// テンキー配置のパターン数
        /// </summary>
        const int m_setPattern = 14;
        /// <summary>
        /// テンキーの数
        /// </summary>
        const int m_plateNum = 10;
        /// <summary>
        /// パターンを記録しておく配列
        /// </summary>
        private NumberPlateLabel[,] PlatePattern = new NumberPlateLabel[,]
        {
            {NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_2 },
            {NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_3 },
            {NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_7 },
            {NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_8 },
            {NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_0 },
            {NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_1 },
            {NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_0 },
            {NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_1 },
            {NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_9 },
            {NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_0 },
            {NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_7 },
            {NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_8 },
            {NumberPlateLabel.LABEL_0, NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_9 },
            {NumberPlateLabel.LABEL_1, NumberPlateLabel.LABEL_2, NumberPlateLabel.LABEL_3, NumberPlateLabel.LABEL_4, NumberPlateLabel.LABEL_5, NumberPlateLabel.LABEL_6, NumberPlateLabel.LABEL_7, NumberPlateLabel.LABEL_8, NumberPlateLabel.LABEL_9, NumberPlateLabel.LABEL_0 },

        };
        /// <summary>
        /// 初期位置で配置されているPosを記録しておく配列
        /// </summary>
        Vector3[] m_InitPlatesPos = new Vector3[10];
        /// <summary>
        /// 入力情報
        /// </summary>
        private int[] m_passCode = new int[]{ nonInput, nonInput, nonInput, nonInput };

        /// <summary>
        /// 入力終了
        /// </summary>
        public bool IsSetEnable
        {
            // Defaults to true. While false, SetInput ignores every press, the clear plate
            // included, so no digit, sound or push event results.
            get;
            set;
        } = true;

        /// <summary>
        /// Patternが完了してるかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsComplete 
        { 
            // True only when all four slots hold a digit. Any slot still at nonInput (-1) makes it
            // false.
            get 
            {
                foreach(int number in m_passCode)
                {
                    if(number == nonInput) 
                    {
                        return false;
                    }
                }
                return true; 
            }
        }
        /// <summary>
        /// Created in Awake, so SubscribePushButton works only after this object's Awake. It fires
        /// after every accepted press and on every ResetInput call, including the one Start makes.
        /// </summary>
        UnityEvent m_pushEvent;
        /// <summary>
        /// 乱数を生成するクラス
        /// </summary>
        global::System.Random m_ramdam;
        /// <param name="action"></param>
        public void SubscribePushButton(UnityAction action)
        {
            this.m_pushEvent.AddListener(action);
        }
        /// <summary>
        /// 破壊
        /// </summary>
        public void Destroy() 
        {
            // Destroy(this.gameObject) resolves to Unity's static Object.Destroy, not to this
            // parameterless method, so the whole pad object is removed. Unity carries that out at
            // the end of the current frame.
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Read-only access to the animator assigned in the Inspector, for callers to drive.
        /// </summary>
        public Animator TenkeyAnimator
        {
            get
            {
                return this.m_animator;
            }
        }
        [SerializeField]
        private Animator m_animator;

        public Animator TenkeyCautionAnimator
        {
            get
            {
                return this.m_cautionAnimator;
            }
        }
        [SerializeField]
        private Animator m_cautionAnimator;

        /// <summary>
        /// 初期化処理
        /// </summary>
        void Awake( ) 
        {
            // The event must exist before Start, because ResetInput in Start invokes it.
            this.m_pushEvent = new UnityEvent();
            // Seeded from Environment.TickCount, so separate runs give different sequences of
            // layouts.
            this.m_ramdam = new global::System.Random(Environment.TickCount);

            // Records each labelled plate's starting local position before Start moves any plate.
            // Slot i receives the position of the plate whose label equals LABEL_0 + i. A slot
            // with no matching plate stays at Vector3.zero. These ten slots are the fixed spots
            // that every layout reuses.
            for (int i = 0; i < this.m_InitPlatesPos.Length; ++i)
            {
                for (int k = 0; k < this.numberPlates.Length; ++k)
                {
                    if (this.numberPlates[k].GetLabel() == NumberPlateLabel.LABEL_0 + i)
                    {
                        this.m_InitPlatesPos[i] = this.numberPlates[k].transform.localPosition;
                    }
                }
            }
        }
        /// <summary>
        ///	描写処理
        /// </summary>
        void Start()
        {
            //テンキー配置をランダム化
            this.SetPlateRandomPattern();
            //パネルボタンの選択情報をセッティング 
            for(int i = 0; i < numberPlates.Length; i++)
            {
                // Each plate now calls SetInput with its own label. The plates' events already
                // exist here because Unity runs their Awake before this Start.
                numberPlates[i].Subscribe(SetInput);
            }

            //文字盤の入力リセット
            ResetInput();
        }
        /// <summary>
        /// 入力された番号を文字列にして返す
        /// </summary>
        /// <returns></returns>
        public string GetInputString()
        {
            // Digits are appended before the nonInput check, so an unfinished entry such as {1, 2,
            // -1, -1} briefly becomes "12-1" and is then replaced by an empty string. Only a full
            // entry returns text: {0, 0, 4, 2} gives "0042", keeping the leading zeros.
            string input = string.Empty;
            foreach(int number in m_passCode)
            {
                input += number;
                if (number == nonInput)
                {
                    input = string.Empty;
                    break;
                }
            }
            return input;
        }

        /// <summary>
        /// 入力されている文字の数
        /// </summary>
        public int GetDigitInputted
        {
            get 
            {
                // Counts filled slots from the front up to the first nonInput. Because SetInput
                // fills slots in order, this equals the number of digits entered, 0 to 4.
                int number = 0;
                foreach(int passcode in m_passCode)
                {
                    if(passcode == nonInput) 
                    {
                        break;
                    }
                    number++;
                }
                return number;
            }
        }

        /// <summary>
        /// 文字列を数値に変更
        /// </summary>
        /// <param name="label"></param>
        public void SetInput(NumberPlateLabel label)
        {
            if(this.IsSetEnable == false) return;

            int i;

            // Finds the first empty slot. Slots fill left to right, so i is also the count of
            // digits already entered.
            for (i = 0; i < InputDigitNum; i++)
            {
                if (this.m_passCode[i] == nonInput) break;
            }

            // With all four slots filled the press is dropped here, before the switch. Even
            // LABEL_CLEAR then does nothing, and no sound or event follows.
            if (i >= InputDigitNum) return;

            //入力された場所を判定して入力
            switch (label)
            {
                case NumberPlateLabel.LABEL_0:
                    this.m_passCode[i] = 0;
                    break;

                case NumberPlateLabel.LABEL_1:
                    this.m_passCode[i] = 1;
                    break;

                case NumberPlateLabel.LABEL_2:
                    this.m_passCode[i] = 2;
                    break;

                case NumberPlateLabel.LABEL_3:
                    this.m_passCode[i] = 3;
                    break;

                case NumberPlateLabel.LABEL_4:
                    this.m_passCode[i] = 4;
                    break;

                case NumberPlateLabel.LABEL_5:
                    this.m_passCode[i] = 5;
                    break;

                case NumberPlateLabel.LABEL_6:
                    this.m_passCode[i] = 6;
                    break;

                case NumberPlateLabel.LABEL_7:
                    this.m_passCode[i] = 7;
                    break;

                case NumberPlateLabel.LABEL_8:
                    this.m_passCode[i] = 8;
                    break;

                case NumberPlateLabel.LABEL_9:
                    this.m_passCode[i] = 9;
                    break;

                // Writes zero into the current slot and, when a slot is left, into the next one
                // too. From {5, -1, -1, -1} this gives {5, 0, 0, -1}. With only the last slot
                // free, it adds a single 0.
                case NumberPlateLabel.LABEL_00:
                    this.m_passCode[i] = 0;
                    if (i+1 < InputDigitNum)
                    this.m_passCode[i+1] = 0;
                    break;

                // ResetInput replaces the array and already raises the push event once. The Invoke
                // after the switch raises it again, so listeners get two notifications for a
                // clear.
                case NumberPlateLabel.LABEL_CLEAR:
                    ResetInput();
                    break;
            }

            // Clear plays the cancel sound. Every other accepted label, including any the switch
            // does not match, plays the input sound.
            if (label == NumberPlateLabel.LABEL_CLEAR)
            {
                UJKAudio.PlaySfx(c_sfxCansel);
            }
            else
            {
                UJKAudio.PlaySfx(c_sfxInput);
            }

            this.m_pushEvent.Invoke();                                  //イベントに登録されている処理を実行
        }
        /// <summary>
        /// 配列内の文字列を数値にして渡す
        /// </summary>
        /// <returns></returns>
		public int[] GetInputIntArray()
        {
            // When every slot is set, this returns the pad's own m_passCode array, not a copy. If
            // any slot is empty, a fresh array of four nonInput values is returned instead.
            int[] passCode = m_passCode;
            foreach(int number in m_passCode)
            {
                if (number == nonInput)
                {
                    passCode = new int[InputDigitNum] { nonInput, nonInput, nonInput, nonInput };
                }
            }
            return passCode;
        }

        /// <summary>
        /// パスコードをnonInputにして全て選んでない状態
        /// </summary>
        public void ResetInput()
        {
            // Allocates a new array rather than clearing in place. Arrays handed out earlier by
            // GetInputIntArray therefore keep their digits, while writes made to them before this
            // call reached the pad's input.
            this.m_passCode = new int[InputDigitNum] { nonInput, nonInput, nonInput, nonInput };
            this.m_pushEvent.Invoke();
        }

        const string c_sfxInput = "SFX_SYS_INPUT2";
        const string c_sfxCansel = "SFX_SYS_CANCEL2";
        
        /// <summary>
        /// テンキー配置のランダム化
        /// </summary>
        public void SetPlateRandomPattern()
        {
            //パターンから決定
            int patternNumber = this.m_ramdam.Next(0, 13);        //試行錯誤パッチ

            //パターンごとに決まっているテンキー配置でナンバープレートを配置
            for (int circleNumber = 0; circleNumber < m_plateNum; circleNumber++)
            {
                // patternNumber comes from Next(0, 13), whose upper bound is exclusive, so it is 0
                // to 12. For each of the ten position slots, the loop finds the plate whose label
                // matches PlatePattern[patternNumber, slot] and moves it to that slot's recorded
                // position. Row 4 (9, 8, …, 0), for example, sends plate 9 to where plate 0
                // started. Row 12 lists 0 to 9 in order and puts every plate back where it began.
                for (int plateNumber = 0; plateNumber < this.numberPlates.Length; plateNumber++)
                {
                    if(this.numberPlates[plateNumber].GetLabel() == this.PlatePattern[patternNumber,circleNumber])
                    {
                        this.numberPlates[plateNumber].transform.localPosition = this.m_InitPlatesPos[circleNumber];
                        // The break stops at the first plate with a matching label, so if two
                        // plates share a label only the earlier one is moved.
                        break;
                    }
                }
            }
            //全情報にパターン番号を登録
            this.Pattern = patternNumber;
        }
        
        /// <summary>
        /// テンキー配置のランダム化
        /// </summary>
        public void SetPlateRandomPattern(int removePattern)
        {
            //パターンから決定
            int patternNumber = (removePattern + 1 + this.m_ramdam.Next(0, 12)) % m_setPattern;

            //パターンごとに決まっているテンキー配置でナンバープレートを配置
            for (int circleNumber = 0; circleNumber < m_plateNum; circleNumber++)
            {
                // patternNumber is removePattern + 1 + Next(0, 12), wrapped by 14, so the offset
                // is 1 to 12 and the result never equals removePattern. For example, removePattern
                // 5 gives 6 to 13 or 0 to 3. The offset never reaches 13, so removePattern − 1
                // (wrapped) is not picked either. removePattern should be 0 to 13, since a
                // negative value can yield a negative index and the PlatePattern access then
                // throws.
                for (int plateNumber = 0; plateNumber < this.numberPlates.Length; plateNumber++)
                {
                    if (this.numberPlates[plateNumber].GetLabel() == this.PlatePattern[patternNumber, circleNumber])
                    {
                        this.numberPlates[plateNumber].transform.localPosition = this.m_InitPlatesPos[circleNumber];
                        break;
                    }
                }
            }
            //全情報にパターン番号を登録
            this.Pattern = patternNumber;
        }

        /// <summary>
        /// テンキー配置を指定パターンに設定
        /// </summary>
        public int SetPlateCheckPattern(int pattern)
        {
            //パターンから決定
            int patternNumber = pattern;


            //パターンごとに決まっているテンキー配置でナンバープレートを配置
            for (int circleNumber = 0; circleNumber < m_plateNum; ++circleNumber)
            {
                // Applies the given row directly, with no randomness. pattern must be 0 to 13, or
                // the PlatePattern access throws IndexOutOfRangeException. Unlike in the random
                // overloads, Pattern is not updated, and the argument is returned unchanged.
                for (int plateNumber = 0; plateNumber < this.numberPlates.Length; ++plateNumber)
                {
                    if (this.numberPlates[plateNumber].GetLabel() == this.PlatePattern[patternNumber, circleNumber])
                    {
                        this.numberPlates[plateNumber].transform.localPosition = this.m_InitPlatesPos[circleNumber];
                        break;
                    }
                }
            }
            return patternNumber;
        }
    }
}
