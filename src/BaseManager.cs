/*
 * Base for managers built with the GameFacade they share; subclasses override the empty OnInit,
 * per-frame Updata and OnDestroy hooks.
 */
using UnityEngine;

public class BaseManager
{
    protected GameFacade facade;

    public BaseManager(GameFacade facade)
    {
        this.facade = facade;
    }

    /// <summary>
    /// 管理器初始化方法
    /// </summary>
    public virtual void OnInit()
    {
    }

    public virtual void Updata()
    {

    }

    /// <summary>
    /// 管理器销毁方法
    /// </summary>
    public virtual void OnDestroy()
    {
    }
}
