/*
 * Base for upgrade panels: GetData refreshes, Upgrade advances; both default to empty.
 */
using UnityEngine;

public abstract class ISkillUpgrade : MonoBehaviour
{
    public virtual void GetData()
    {
        
    }

    public virtual void Upgrade()
    {
        
    }
}
