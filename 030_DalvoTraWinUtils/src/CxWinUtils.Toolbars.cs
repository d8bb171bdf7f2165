using System;
using DevExpress.XtraBars;

namespace DalvoTra.WinUtils
{
	/// <summary>
	/// Пользовательские утилиты Windows: панели инструментов
	/// </summary>
	public partial class CxWinUtils
	{
		/// <summary>
		/// Получить контейнер (панель, подменю или всплывающее меню), которому принадлежит ссылка
		/// </summary>
		/// <param name="link">ссылка на объект панели инструментов</param>
		/// <returns>контейнер ссылки</returns>
		public static BarLinksHolder GetBarLinksHolder( BarItemLink link )
		{
			return link.Holder;
		}
	}
}
