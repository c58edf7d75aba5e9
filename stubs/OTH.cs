// Stand-in for the maker's OTH library, which is not part of this project: the separate
// connection on which attachments (public.dinhkem) are read. The caller opens it and sets it.
using Npgsql;

namespace OTH
{
    public class ClsPostgres
    {
        public class CmdOver
        {
            public class dinhkem
            {
                public static NpgsqlConnection connOver;
            }
        }
    }
}
