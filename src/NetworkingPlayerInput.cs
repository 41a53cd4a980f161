/*
 * Holds one player's input in a form that can be sent over the network. Stick values are rotated
 * into world space, and button, press and chat states are kept as bool arrays that pack into
 * single bytes. InputUpdate sets these values each frame, and InputClear resets them after they
 * are used.
 */
using System;
using static ChaseGame.GameConstants;
using UnityEngine;

public class NetworkingPlayerInput : IInputBattleUI {
    public float H {get;set;}
    public float V {get;set;}

    public enum Button {
        Jump,
        Sliding,
        Action,
        Skill,
        Dash,
        SkillIndex
    }
    public enum Chat {
        Chat1,
        Chat2,
        Chat3,
        Chat4,
        Chat5,
        Chat6,
        Chat7,
        Chat8,
    }
    /// <summary>
    /// The arrays are sized from the enums, so 6 buttons and 8 chats fill bits 0 to 7 of a byte.
    /// More than 8 values in either enum would lose the higher bits.
    /// </summary>
    public bool[] IsButtonOn = new bool[Enum.GetValues(typeof(Button)).Length];
    public bool[] IsButtonPress = new bool[Enum.GetValues(typeof(Button)).Length];
    public bool[] IsChatOn = new bool[Enum.GetValues(typeof(Chat)).Length];

    private int skillIndex;
    public byte ButtonMask()
    {
        return mask(IsButtonOn);
    }
    public void ButtonUnMask(byte m)
    {
        unMask(m, IsButtonOn);
    }
    public byte PressButtonMask()
    {
        return mask(IsButtonPress);
    }
    public void PressButtonUnMask(byte m)
    {
        unMask(m, IsButtonPress);
    }
    public byte ChatMask()
    {
        return mask(IsChatOn);
    }
    public void ChatUnMask(byte m)
    {
        unMask(m, IsChatOn);
    }
    /// <summary>
    /// Bit i is set for each true entry. For example, Jump and Dash give bits 0 and 4, which is 17.
    /// </summary>
    private byte mask(bool[] bools)
    {
        byte m = 0;
        for (var i = 0; i < bools.Length; i++)
        {
            if (bools[i])
            {
                m |= (byte) (1 << i);
            }
        }
        return m;
    }
    /// <summary>
    /// Reads the lowest bit first, the reverse of mask, so 17 turns Jump and Dash back on and every
    /// other entry off.
    /// </summary>
    private void unMask(byte m, bool[] isOn)
    {
        for (var i = 0; i < isOn.Length; i++)
        {
            isOn[i] = (m & 1) != 0;
            m = (byte) (m >> 1);
        }
    }

    public void InputUpdate(IChaseBattleInput input, Vector3 cameraDirect)
    {
        if (input != null && input.IsEnable)
        {
            var horizontal = input.GetHorizontal();
            var vertical = input.GetVertical();
            
            // Vector3.Angle is unsigned, so the sign is taken from the camera's x direction. A
            // camera facing +x gives 90, and forward input becomes +x movement.
            var angle = Vector3.Angle(Vector3.forward, cameraDirect);
            angle = cameraDirect.x < 0 ? -angle : angle;
            
            var inputVec = new Vector3(horizontal, 0, vertical);
            var move = Quaternion.AngleAxis(angle, Vector3.up) * inputVec;
            H = move.x;
            V = move.z;
            
            // Presses are combined with OR, so a press seen in any frame stays set until
            // InputClear, even when later frames report it off.
            IsButtonOn[(int)Button.Jump]        |= input.IsJumpButtonOn();
            IsButtonOn[(int)Button.Sliding]     |= input.IsSlideButtonOn();
            IsButtonOn[(int)Button.Action]      |= input.IsActionButtonOn();
            IsButtonOn[(int)Button.Skill]       |= input.IsSpecialButtonOn();
            IsButtonOn[(int)Button.Dash]        |= input.IsDashButtonOn();
            // This one is assigned rather than combined, and it stays true while any non-zero
            // skill is selected, because InputClear does not reset skillIndex.
            IsButtonOn[(int)Button.SkillIndex]   = skillIndex != 0;
            IsButtonPress[(int)Button.Jump]     |= input.IsJumpButtonPress();
            IsButtonPress[(int)Button.Sliding]  |= input.IsSlideButtonPress();
            IsButtonPress[(int)Button.Action]   |= input.IsActionButtonPress();
            IsButtonPress[(int)Button.Dash]     |= input.IsDashButtonPress();
            IsButtonPress[(int)Button.Skill]    |= input.IsSpecialButtonPress();
            IsButtonPress[(int)Button.SkillIndex]= skillIndex != 0;
        }
    }

    public void InputClear()
    {
        H = 0f;
        V = 0f;
        for (var i = 0; i < IsButtonOn.Length; i++)
        {
            IsButtonOn[i] = false;
        }

        for (var i = 0; i < IsButtonPress.Length; i++)
        {
            IsButtonPress[i] = false;
        }
        
        for (var i = 0; i < IsChatOn.Length; i++)
        {
            IsChatOn[i] = false;
        }
    }

    public void SkillChangeButtonPressed(Skill skill)
    {
        skillIndex = (int)skill;
        Debug.Log($"{GetType()} skill chage {skill}");
    }

    public void ChatButtonPressed(int index) {
        Debug.Log(($"{GetType()} {index}"));
        // The index must be from 0 to 7, or it throws.
        IsChatOn[index] = true;
    }
}
