/*
 * Keeps a single in-memory copy of the account records stored in a proto file named Accounts under
 * the persistent data path. Get loads that file on first use and falls back to an empty
 * AccountsProto when the file is absent or fails to load; the other members all go through this
 * shared instance. The current account is cached separately: it is the first pack until
 * SetCurrentAccount replaces it. AddAccount changes memory only, while SetCurrentAccount writes
 * the file whenever it appends a pack.
 */
using System;
using System.Linq;
using UnityEngine;
using CardDefense;

namespace CardDefense
{
    public static class Accounts
    {
        const System.String LoginmodelTypeName = "Accounts";

        static AccountsProto instance;

        static String _FileFullName;
        public static String FileFullName
        {
            get
            {
                if (_FileFullName == null)
                {
                    // The path is built once and reused for every load and save.
                    _FileFullName = GameDefines.PersistentDataPath + "/" + "Accounts";
                }
                return _FileFullName;
            }
        }

        public static Boolean Exists
        {
            get
            {
                return SerialUtils.ExistProtoFile(FileFullName);
            }
        }

        static AccountsProto.Pack CurrentAccountPack;

        public static AccountsProto.Pack GetCurrentAccount()
        {
            // An empty record leaves the cache null, so the lookup is retried on the next call.
            if (CurrentAccountPack == null)
            {
                AccountsProto protoInstance = Accounts.Get();
                if (protoInstance != null)
                {
                    CurrentAccountPack = protoInstance.FirstOrDefault();
                }
            }
            return CurrentAccountPack;
        }

        public static AccountsProto.Pack GetAccount(System.String domain)
        {
            AccountsProto protoInstance = Accounts.Get();
            if (protoInstance != null && !System.String.IsNullOrEmpty(domain))
            {
                // Domains match case-insensitively and packs with an empty domain are ignored;
                // when several packs match, the last in list order wins, so with matches at
                // indexes 0, 2 and 5 the pack at 5 is returned.
                AccountsProto.Pack[] result = protoInstance.FindAll(delegate(AccountsProto.Pack pack) { return !System.String.IsNullOrEmpty(pack.Domain) && pack.Domain.Equals(domain, System.StringComparison.OrdinalIgnoreCase); });
                return (result.Length > 0) ? result[result.Length - 1] : null;
            }
            return null;
        }

        public static AccountsProto.Pack AddAccount(System.Int64 id, System.String account, System.String nickName, System.String salt, System.String domain)
        {
            AccountsProto protoInstance = Accounts.Get();
            // New packs get a null fifth argument, OpenIdType.Undefined and the local time of the
            // call; nothing is saved here.
            return (protoInstance != null) ? protoInstance.Add(id, account, nickName, salt, null, OpenIdType.Undefined, domain, DateTime.Now) : null;
        }

        public static Boolean AddAccount(AccountsProto.Pack pack)
        {
            AccountsProto protoInstance = Accounts.Get();
            return (protoInstance != null) && protoInstance.Add(pack);
        }

        public static AccountsProto Get()
        {
            if (instance == null)
            {
                System.String fullName = FileFullName;
                if (SerialUtils.ExistProtoFile(fullName))
                {
                    Debug.Log(String.Format("Accounts::Get - has record file '{0}'", fullName));
                    instance = SerialUtils.LoadProtoFile<AccountsProto>(fullName);
                    // A file that exists but will not load is logged, then replaced in memory by
                    // an empty record, which the next Save writes over that file.
                    if (instance == null)
                    {
                        Debug.LogError(String.Format("Accounts::Get - missing [AccountsProto] at file '{0}'", fullName));
                    }
                }

                if (instance == null)
                {
                    instance = new AccountsProto();
                }
            }
            return instance;
        }

        public static void SetCurrentAccount(AccountsProto.Pack pack)
        {
            var protoInstance = Accounts.Get();
            if (protoInstance.LoginPackList != null)
            {
                // A pack is appended only when this exact object is absent and Find reports no
                // pack with the same Id, Account and Domain.
                if (!protoInstance.LoginPackList.Contains(pack))
                {
                    if (protoInstance.Find(pack.Id, pack.Account, pack.Domain) == null)
                    {
                        Debug.Log(String.Format("Accounts::SetCurrentAccount - will add {0}", pack));
                        protoInstance.LoginPackList.Add(pack);
                        Accounts.Save();
                    }
                }
            }
            // The pack becomes current even when it was not added or LoginPackList is null.
            CurrentAccountPack = pack;
        }

        public static void PrintInfo()
        {
            AccountsProto protoInstance = Accounts.Get();
            if (protoInstance != null)
            {
                Debug.Log(String.Format("Accounts::PrintInfo - has {0} data", protoInstance.Count));
                for (int i = 0; i < protoInstance.Count; i++)
                {
                    AccountsProto.Pack item = protoInstance[i];
                    Debug.Log(String.Format("Accounts::PrintInfo - {0}=>{1}", i, item));
                    if (item != null)
                    {
                        for (int j = 0; j < item.DataCollection.Count; j++)
                        {
                            DataProto data = item.DataCollection[j];
                            Debug.Log(String.Format("  {0}=>{1}", j, data));
                        }
                    }
                }
            }
        }

        public static void Save()
        {
            // If Get has never run, instance is still null and this only logs an error.
            Save(instance);
        }

        public static void Save(AccountsProto accountProto)
        {
            if (accountProto != null)
            {
                System.String fullName = FileFullName;
                SerialUtils.SaveProtoFile(fullName, accountProto);
            }
            else
            {
                Debug.LogError("Accounts::Save - missing [AccountsProto]");
            }
        }
    }
}
