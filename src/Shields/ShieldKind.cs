using UnityEngine;

namespace EliteEquipment.Shields;

// What every shield of a kind shares: its parry bonus, perfect-block adrenaline,
// movement penalty and how its model is turned in the hand
public sealed class ShieldKind
{
    public readonly float Parry;
    public readonly float Adrenaline;
    public readonly float Movement;

    public readonly Quaternion Hold;

    private ShieldKind(float parry, float adrenaline, float movement, Vector3 front, Vector3 up)
    {
        Parry      = parry;
        Adrenaline = adrenaline;
        Movement   = movement;
        // The hold points the model's forward along front with its top near up; both need not be
        // unit length
        Hold = Quaternion.LookRotation(front, up);
    }

    /// <summary>
    /// Bucklers parry best and slow least; towers lose parry and adrenaline entirely and slow twice
    /// as much
    /// </summary>
    public static readonly ShieldKind Buckler = new(2.5f, 5f, -0.05f,
        new Vector3(0.49f, -0.87f, -0.055f), new Vector3(0.012f, -0.056f, 0.998f));

    public static readonly ShieldKind Round = new(1.5f, 5f, -0.05f,
        new Vector3(0.296f, -0.955f, -0.023f), new Vector3(0f, 0f, 1f));

    public static readonly ShieldKind Tower = new(0f, 0f, -0.1f,
        new Vector3(0.225f, -0.972f, -0.064f), new Vector3(-0.155f, -0.1f, 0.983f));
}
