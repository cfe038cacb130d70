/*
 * Turns the raw pad reading into the queries the screens use. Update stores each frame's
 * GamePadData in a single private instance and derives four stick-direction flags from the left
 * stick; the static Is... methods then answer from that stored state. Update must run once per
 * frame before any query, because every query reads only what the last Update stored.
 * ActivateInput can blank all input, and SetSingleAInput switches the stick between one dominant
 * direction and independent axes that allow diagonals.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{   
public class CControlInput
{
		
    /// <summary>
    /// Only the static _instance is ever built, so all state is shared through it; these flags
    /// already start false by default.
    /// </summary>
    private CControlInput ()
    {
        m_AnalogueInState[(int)e_direction.e_DLeft] = false;
        m_AnalogueInState[(int)e_direction.e_DRight] = false;
        m_AnalogueInState[(int)e_direction.e_DUp] = false;
        m_AnalogueInState[(int)e_direction.e_DDown] = false;
    }

    public static void Update (GamePadData pad_input)
    {
        // With input turned off by ActivateInput, the pad reads as untouched.
        if (!_instance.m_AcceptInput)
        {
            // Replacing the data before it is stored also clears the stick flags computed below,
            // not just the buttons.
            pad_input = new GamePadData ();
        }

        _instance.current_pad_data = pad_input;
		
        // Single mode keeps at most one flag set: each axis past the 0.25 dead zone gives a
        // magnitude, and the largest wins. Comparisons are strict, so ties fall to later branches.
        // With l = 0.5 and AnalogLeftY = 0.5 (u = 0.5), the left test fails and Down is chosen.
        if (_instance.m_SingleAnalogueInput)
        {
            float l = 0, r = 0, u = 0, d = 0;

            if (pad_input.AnalogLeftX < -0.25f)
            {
                l = System.Math.Abs(pad_input.AnalogLeftX);
            }
            else if (pad_input.AnalogLeftX > 0.25f)
            {
                r = pad_input.AnalogLeftX;
            }

            if (pad_input.AnalogLeftY < -0.25f)
            {
                d = System.Math.Abs(pad_input.AnalogLeftY);
            }
            else if (pad_input.AnalogLeftY > 0.25f)
            {
                u = pad_input.AnalogLeftY;
            }

            if (l == 0 && r == 0 && u == 0 && d == 0)
            {
                _instance.m_AnalogueInState[(int)e_direction.e_DLeft] = _instance.m_AnalogueInState[(int)e_direction.e_DRight] = _instance.m_AnalogueInState[(int)e_direction.e_DUp] = _instance.m_AnalogueInState[(int)e_direction.e_DDown] = false;
            }
            else if (l > d && l > u && l > r)
            {
                _instance.m_AnalogueInState[(int)e_direction.e_DLeft] = true;
                _instance.m_AnalogueInState[(int)e_direction.e_DRight] = _instance.m_AnalogueInState[(int)e_direction.e_DUp] = _instance.m_AnalogueInState[(int)e_direction.e_DDown] = false;
            }
            else if (r > u && r > d)
            {
                _instance.m_AnalogueInState[(int)e_direction.e_DRight] = true;
                _instance.m_AnalogueInState[(int)e_direction.e_DLeft] = _instance.m_AnalogueInState[(int)e_direction.e_DUp] = _instance.m_AnalogueInState[(int)e_direction.e_DDown] = false;
            }
            else if (d > u)
            {
                // Negative Y sets Up here, the same mapping the independent-axis branch uses.
                _instance.m_AnalogueInState[(int)e_direction.e_DUp] = true;
                _instance.m_AnalogueInState[(int)e_direction.e_DLeft] = _instance.m_AnalogueInState[(int)e_direction.e_DRight] = _instance.m_AnalogueInState[(int)e_direction.e_DDown] = false;
            }
            else
            {
                _instance.m_AnalogueInState[(int)e_direction.e_DDown] = true;
                _instance.m_AnalogueInState[(int)e_direction.e_DLeft] = _instance.m_AnalogueInState[(int)e_direction.e_DRight] = _instance.m_AnalogueInState[(int)e_direction.e_DUp] = false;
            }
        }
        else
        {
            // Independent mode tests each axis separately against the same 0.25 dead zone, so a
            // diagonal push sets two flags at once.
            _instance.m_AnalogueInState[(int)e_direction.e_DLeft] = pad_input.AnalogLeftX < -0.25f;
            _instance.m_AnalogueInState[(int)e_direction.e_DRight] = pad_input.AnalogLeftX > 0.25f;
            _instance.m_AnalogueInState[(int)e_direction.e_DUp] = pad_input.AnalogLeftY < -0.25f;
            _instance.m_AnalogueInState[(int)e_direction.e_DDown] = pad_input.AnalogLeftY > 0.25f;
        }
    }

    public static void SetSingleAInput(bool s)
    {
        _instance.m_SingleAnalogueInput = s;
    }

    public static void ActivateInput (bool a)
    {
        _instance.m_AcceptInput = a;
    }

    // button detect
    public static bool IsButtonPressed (GamePadButtons button)
    {
        // Tests the ButtonsDown flags of the stored pad data; with several buttons ORed together
        // it returns true if any one of them is set.
        return ((_instance.current_pad_data.ButtonsDown & button) != 0);
    }

    public static bool IsButtonDown (GamePadButtons button)
    {
        return ((_instance.current_pad_data.Buttons & button) != 0);
    }

    public static bool IsButtonReleased (GamePadButtons button)
    {
        // The inverse of IsButtonDown: true on every frame that none of the given buttons is held.
        return ((_instance.current_pad_data.Buttons & button) == 0);
    }

    // direction detect
    public static bool IsDirectionDown (e_direction d)
    {
        // A direction counts as down if its D-pad button is held or its stick flag from Update is
        // set; any value other than the four returns false.
        switch (d)
        {
            case e_direction.e_DLeft:
                return IsButtonDown(GamePadButtons.Left) || _instance.m_AnalogueInState[(int)d];
            case e_direction.e_DRight:
                return IsButtonDown(GamePadButtons.Right) || _instance.m_AnalogueInState[(int)d];
            case e_direction.e_DUp:
                return IsButtonDown(GamePadButtons.Up) || _instance.m_AnalogueInState[(int)d];
            case e_direction.e_DDown:
                return IsButtonDown(GamePadButtons.Down) || _instance.m_AnalogueInState[(int)d];
            default:
                return false;
        }
    }

    public static bool IsAnyDirButtonDown ()
    {
        return IsButtonDown(GamePadButtons.Up | GamePadButtons.Down | GamePadButtons.Left | GamePadButtons.Right) ||
            _instance.m_AnalogueInState[(int)e_direction.e_DLeft] ||
            _instance.m_AnalogueInState[(int)e_direction.e_DRight] ||
            _instance.m_AnalogueInState[(int)e_direction.e_DUp] ||
            _instance.m_AnalogueInState[(int)e_direction.e_DDown];
    }
		
		
	/// <summary>
	/// Indexed by casting e_direction, so the four direction values must lie within 0..3.
	/// </summary>
	private bool[] m_AnalogueInState = new bool[4];
	private GamePadData current_pad_data;
	
	/// <summary>
	/// Created on first use of the class; every static method works through it.
	/// </summary>
	private static readonly CControlInput _instance = new CControlInput ();
	
	private bool m_SingleAnalogueInput; 
	/// <summary>
	/// Starts true, so input is accepted until ActivateInput(false) is called.
	/// </summary>
	private bool m_AcceptInput = true;	
};
}
