using System;
using System.Web.UI;

/// <summary>
/// 后台管理页面的基类
/// </summary>
public class CustomerPageAction : Page
{
}
