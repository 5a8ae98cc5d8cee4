using UnityEngine;

public class FernetController : MonoBehaviour
{
    private int hp;
    public int maxHP = 20000;

    // Start is called before the first frame update
    void Start()
    {
        hp = maxHP;
    }

    public bool Damage(int damage)
    {
        return ((hp -= damage) <= 0);
    }

    public void Refill()
    {
        hp = maxHP;
    }

    public int getHP()
    {
        return hp;
    }
}
