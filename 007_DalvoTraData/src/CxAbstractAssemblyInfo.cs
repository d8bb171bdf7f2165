using System.Collections;

namespace DalvoTra.Data
{
    public abstract class CxAbstractAssemblyInfo : IxAssemblyInfo
    {
        public abstract CxAbstractConnection CreateAbstractConnection(
            IxMessager messager, string service, string technology, string connectionString);

        protected string[,] m_ImplMap;

        public string[] GetServices()
        {
            ArrayList servicesList = new ArrayList();
            for (int i = m_ImplMap.GetLowerBound(0); i <= m_ImplMap.GetUpperBound(0); i++)
            {
                if (servicesList.IndexOf(m_ImplMap[i, 0]) == -1)
                {
                    servicesList.Add(m_ImplMap[i, 0]);
                }
            }
            return (string[])servicesList.ToArray(typeof(string));
        }

        public string[] GetTechnologies(string service)
        {
            ArrayList technologiesList = new ArrayList();
            for (int i = m_ImplMap.GetLowerBound(0); i <= m_ImplMap.GetUpperBound(0); i++)
            {
                if (m_ImplMap[i, 0] == service)
                {
                    technologiesList.Add(m_ImplMap[i, 1]);
                }
            }
            return (string[])technologiesList.ToArray(typeof(string));
        }

        protected bool CheckService(string service, string technology)
        {
            foreach (string avaliableService in GetServices())
            {
                if (avaliableService == service)
                {
                    foreach (string avaliableTechnology in GetTechnologies(avaliableService))
                    {
                        if (avaliableTechnology == technology)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        protected CxAbstractAssemblyInfo()
        {
        }
    }
}
