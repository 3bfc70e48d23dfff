/*
 * Binds a boss's health to the UIBossHealth panel. A frame after being enabled, it reads the
 * health limit, subscribes to health changes and shows the panel unless startHidden is set. Update
 * watches for death and notifies the panel once. Disabling unsubscribes and hides the panel, but
 * only while the panel is tracking this boss.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Компонент для отображения здоровья на ui. Висит на боссе и отображает его в ин-Хп в панели UIBossHealth
/// </summary>
public class DrawHealthUI : MonoBehaviour
{
    public UIBossHealth.BossHealthProperty property;
    
    
    private UnitEnemy enemy           ; //Ссылка на босса
    private bool      isAlive         ; //Жив ли босс
    private UIBossHealth hb;

    private void OnEnable()
    {
        // Stops any earlier end-of-frame wait, so quick disable and enable cycles run OnInit only
        // once.
        StopAllCoroutines();
        
        StartCoroutine(WaitFrame());
    }

    private void OnInit()
    {
        if (enemy == null)
        {
            enemy = GetComponent<UnitEnemy>();
        }
        
        // A boss already dead when enabled leaves isAlive false and hb unset, so Update and
        // OnDisable do nothing.
        if (enemy.isDead)
            return;
        
        hb = UIBossHealth.Inst;
        
        isAlive = true;

        property.limitHp = enemy.unitStatsManager.healthLimit.Value;
        property.enemy = enemy;
        
        enemy.unitStatsManager.health.OnChange += ChangeHp;
        // Pushes the current value at once, so the panel does not wait for the first change.
        ChangeHp(enemy.unitStatsManager.health.Value);

        if (!property.startHidden)
        {
            hb.ShowHealth(property);
        }
    }

    private IEnumerator WaitFrame()
    {
        yield return new WaitForEndOfFrame();
        OnInit();
    }

    private void Update()
    {
        if (!isAlive) 
            return;

        if (enemy.isDead)
        {
            isAlive = false;
            
            hb.BoossDie();
        }
    }

    private void OnDisable()
    {
        // Returns early when the panel was never fetched or is showing another enemy, so this boss
        // never hides another boss's bar.
        if (hb == null || hb.enemy != enemy) 
            return;
        
        enemy.unitStatsManager.health.OnChange -= ChangeHp;
        hb.HideHealth();
    }

    private void ChangeHp(float hp)
    {
        hb.UpdateBossHP(hp);
    }

    public void Show()
    {
        if(hb != null)
            hb.ShowHealth(property);
    }

    public void Hide()
    {
        if(hb != null)
            hb.HideHealth();
    }
}
