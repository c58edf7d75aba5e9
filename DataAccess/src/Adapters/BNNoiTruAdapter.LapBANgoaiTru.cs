/*
 * Reads one combined record row for a patient admission, for the record form selected by pMahsba.
 * The admission row NT is joined to the exam on the admission date (KB) and to the registration of
 * that exam (PS). It is also joined to patient demographics, the admitting staff member, lookup
 * names, and a form-specific detail table. The code picks one of five SELECT shapes, appends a
 * single WHERE on patient and visit code, and fills the class-level dt through cmd and da. The
 * first row comes back, or null when nothing matches.
 */
using Npgsql;
using System;
using System.Data;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        /// <summary>
        /// pMaBn and pMakb are the only filters and are bound as parameters. pMahsba never reaches
        /// the SQL; it only decides which columns and detail table the query uses. The returned
        /// DataRow belongs to dt, which the next call replaces.
        /// </summary>
        public DataRow GetBNLapBANgoaiTru(String pMaBn, String pMakb, String pMahsba)
        {
            // Fill appends to whatever table it is given, so a fresh table keeps rows from an
            // earlier call out of this result.
            dt = new DataTable();
            try
            {
                // Starting empty matters for the "99" branch, which builds its query with +=
                // rather than a single assignment.
                String sql = "";
                // The codes of the five branches differ, so at most one branch runs and the ifs
                // act as a switch; a null pMahsba matches none. In this shape the vital signs come
                // from KB, and the bangoai details (NGT) and history (TS) are keyed on KB columns.
                // All of these are null when no exam falls on the admission date.
                if (pMahsba == "20") // Lập bệnh án ngoại trú
                {
                    // Worked values: tinhtrangvv '0' gives binhthuong true and capcuu false, '1'
                    // the reverse, and any other value gives both false. dvttuoi 1 gives 'Tuổi', 2
                    // gives 'Tháng', and 3 or null gives 'Ngày'. gioitinh other than 1, null
                    // included, gives 'Nữ'. A null namsinh comes back as 0.
                    sql = " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayrv, NT.cdoantd, NT.noigt,"
                        + "          (CASE when tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  "
                        + "          (CASE when tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  "
                        + "          (BN.holot || ' ' ||  BN.ten ) as hoten, tuoi, (case when dvttuoi = 1 then 'Tuổi' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,"
                        + "          (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, loaiqh, hotenqh, diachiqh, dienthoaiqh, "
                        + "           NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs , NT.lydovv, maicdvv, kqcdoanvv, maicdpvv, kqcdoanpvv,  NT.mahsba,"
                        + "          NT.ngayvv, NT.madvvv, COALESCE(NT.namsinh, 0) as namsinh, "
                        + "           BN.ngaysinh, DT.tendt, TG.tentg, BN.noict, NGH.tennghe, PS.madt as madtuong, DTG.tendt as tendtuong, BN.diachi, "
                        + "          PS.ngaydk, PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt,"
                        + "          KB.mach, KB.huyetap, KB.nhietdo, KB.nhiptho, KB.cannang, KB.chieucao, "
                        + "           NGT.toanthan, NGT.bophan, NGT.kqcls, NGT.daxutri, TS.qtbenhly, TS.tsbanthan, TS.tsgiadinh "
                        + " FROM  " + ClsTableName.tbl_c_bnnoitru + "  AS NT  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_khambenh + "  AS KB ON (NT.mabn = KB.mabn and NT.maba = KB.maba and (NT.ngayvv::date) = (KB.ngaykcb::date)) "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_psdangky + "  AS PS ON (KB.mabn = PS.mabn and KB.makb = PS.makb and KB.maba = PS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_bangoai + "  AS NGT ON (KB.mabn = NGT.mabn and KB.maba = NGT.maba)  "
                        + " LEFT JOIN " + ClsTableName.tbl_c_hbtsbenh + "  AS TS ON (KB.mabn = TS.mabn and KB.maba = TS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmbenhnhan + "  AS BN ON NT.mabn = BN.mabn "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmnhanvien + "  AS NV ON NT.manvvv = NV.manv"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt"
                        + " LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg"
                        + " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGH ON BN.manghe = NGH.manghe"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                }
                // Unlike "20", the vital signs here are read from NT, so they survive a missing
                // exam. The barhm details and history still hang off KB keys and go null without
                // one.
                if (pMahsba == "21") // RHM
                {
                    // The dental details come from the barhm table. BN is joined on NT.mabn, so
                    // the patient name, birth date and address are kept even when no exam exists
                    // on the admission date.
                    sql = " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.cdoantd, NT.noigt,"
                        + "          (CASE when tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  "
                        + "          (CASE when tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  "
                        + "          (BN.holot || ' ' ||  BN.ten ) as hoten, tuoi, (case when dvttuoi = 1 then 'Tuổi' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,"
                        + "          (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, loaiqh, hotenqh, diachiqh, dienthoaiqh, "
                        + "           NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs , NT.lydovv, maicdvv, kqcdoanvv, maicdpvv, kqcdoanpvv,  NT.mahsba,"
                        + "          NT.ngayvv, NT.madvvv, COALESCE(NT.namsinh, 0) as namsinh, "
                        + "           BN.ngaysinh, DT.tendt, TG.tentg, BN.noict, NGH.tennghe, PS.madt as madtuong, DTG.tendt as tendtuong, BN.diachi, "
                        + "          PS.ngaydk, PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt,"
                        + "          NT.mach, NT.huyetap, NT.nhietdo, NT.nhiptho, NT.cannang, NT.chieucao, "
                        + "           NGT.toanthan, NGT.chuyenkhoa, NGT.daxuly, NGT.tomtat, TS.qtbenhly, TS.tsbanthan, TS.tsgiadinh "
                        + " FROM  " + ClsTableName.tbl_c_bnnoitru + "  AS NT  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_khambenh + "  AS KB ON (NT.mabn = KB.mabn and NT.maba = KB.maba and (NT.ngayvv::date) = (KB.ngaykcb::date)) "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_psdangky + "  AS PS ON (KB.mabn = PS.mabn and KB.makb = PS.makb and KB.maba = PS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_barhm + "  AS NGT ON (KB.mabn = NGT.mabn and KB.maba = NGT.maba)  "
                        + " LEFT JOIN " + ClsTableName.tbl_c_hbtsbenh + "  AS TS ON (KB.mabn = TS.mabn and KB.maba = TS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmbenhnhan + "  AS BN ON NT.mabn = BN.mabn "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmnhanvien + "  AS NV ON NT.manvvv = NV.manv"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt"
                        + " LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg"
                        + " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGH ON BN.manghe = NGH.manghe"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                }
                // The diagnosis columns come from KB and are renamed to maicdvv, kqcdoanvv,
                // maicdpvv and kqcdoanpvv, the same names the "20" and "21" shapes select. A
                // reader of the row can therefore use one set of names, but here those values are
                // null when no exam exists on the admission date.
                if (pMahsba == "22") // Tai mũi họng
                {
                    // The batmh columns NGT.mangnhip through NGT.conghiengt are specific to this
                    // form. Like the other NGT and TS fields, they depend on the KB match.
                    sql = " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.cdoantd, NT.noigt,"
                        + "          (CASE when tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  "
                        + "          (CASE when tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  "
                        + "          (BN.holot || ' ' ||  BN.ten ) as hoten, tuoi, (case when dvttuoi = 1 then 'Tuổi' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,"
                        + "          (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, loaiqh, hotenqh, diachiqh, dienthoaiqh, "
                        + "           NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs , NT.lydovv,"
                        + "          KB.maicd as maicdvv, KB.kqcdoan as kqcdoanvv, KB.maicdp as maicdpvv, KB.kqcdoanp as kqcdoanpvv, NT.mahsba,"
                        + "          NT.ngayvv, NT.madvvv, COALESCE(NT.namsinh, 0) as namsinh, "
                        + "           BN.ngaysinh, DT.tendt, TG.tentg, BN.noict, NGH.tennghe, PS.madt as madtuong, DTG.tendt as tendtuong, BN.diachi, "
                        + "          PS.ngaydk, PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt,"
                        + "          NT.mach, NT.huyetap, NT.nhietdo, NT.nhiptho, NT.cannang, NT.chieucao, "
                        + "          NGT.mangnhip, NGT.mangnhit,  NGT.muitruoc, NGT.muisau, NGT.thanhquan, NGT.hong, NGT.conghiengp, NGT.conghiengt,"
                        + "           NGT.toanthan, NGT.chuyenkhoa, NGT.daxuly, TS.qtbenhly, TS.tsbanthan, TS.tsgiadinh "
                        + " FROM  " + ClsTableName.tbl_c_bnnoitru + "  AS NT  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_khambenh + "  AS KB ON (NT.mabn = KB.mabn and NT.maba = KB.maba and (NT.ngayvv::date) = (KB.ngaykcb::date)) "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_psdangky + "  AS PS ON (KB.mabn = PS.mabn and KB.makb = PS.makb and KB.maba = PS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_batmh + "  AS NGT ON (KB.mabn = NGT.mabn and KB.maba = NGT.maba)  "
                        + " LEFT JOIN " + ClsTableName.tbl_c_hbtsbenh + "  AS TS ON (KB.mabn = TS.mabn and KB.maba = TS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmbenhnhan + "  AS BN ON NT.mabn = BN.mabn "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmnhanvien + "  AS NV ON NT.manvvv = NV.manv"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt"
                        + " LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg"
                        + " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGH ON BN.manghe = NGH.manghe"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                }
                // This shape joins dmnhanvien twice: NV by NT.manvvv gives hotenbs and NVDT by
                // NT.manv gives hotenbsdt. TG is the country table here, joined on BN.maqg, so the
                // row carries tenqg instead of tentg. It also adds DTG.bhyt, NT.makq, NT.ngayrv,
                // tructiepvao and noigioithieu.
                if (pMahsba == "26") // YHCT
                {
                    // The exam-based diagnosis and code values carry a vv suffix (maicdvv,
                    // mayhctvv, and so on), while NT's own maicd, kqcdoan, mayhct and tenyhct keep
                    // plain names, so both sets sit side by side in one row.
                    sql = " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.cdoantd, NT.noigt,"
                        + "          (CASE when tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  "
                        + "          (CASE when tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  "
                        + "          (BN.holot || ' ' ||  BN.ten ) as hoten, tuoi, (case when dvttuoi = 1 then 'Tuổi' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,"
                        + "          (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, loaiqh, hotenqh, diachiqh, dienthoaiqh, "
                        + "           NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs , "
                        + "           NT.lydovv, KB.maicd as maicdvv, KB.kqcdoan as kqcdoanvv, KB.maicdp as maicdpvv, KB.kqcdoanp as kqcdoanpvv, KB.mayhct as mayhctvv, KB.tenyhct as tenyhctvv, "
                        + "           NT.mahsba, NT.makq, NT.ngayrv, NT.madvvv, COALESCE(NT.namsinh, 0) as namsinh, NT.mayhct, NT.tenyhct, "
                        + "           NT.maicd, NT.kqcdoan, NT.maicdp, NT.kqcdoanp, NT.mayhct, NT.tenyhct,"
                        + "          NT.manv, (NVDT.holot || ' '|| NVDT.ten) as hotenbsdt, NT.tructiepvao, NT.noigioithieu, "
                        + "           BN.ngaysinh, DT.tendt, TG.tenqg, BN.noict, NGH.tennghe, PS.madt as madtuong, DTG.tendt as tendtuong, DTG.bhyt, BN.diachi, "
                        + "          PS.ngaydk, PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt,"
                        + "          NT.mach, NT.huyetap, NT.nhietdo, NT.nhiptho, NT.cannang, NT.chieucao, "
                        + "           NGT.toanthan, NGT.bophan, NGT.kqcls, NGT.yhctvv, NGT.yhctrv, NGT.benhdanh, NGT.batcuong, NGT.tangphu, NGT.kinhmach, NGT.nguyennhan, "
                        + "           TS.qtbenhly, TS.tsbanthan, TS.tsgiadinh "   
                        +" FROM  " + ClsTableName.tbl_c_bnnoitru + "  AS NT  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_khambenh + "  AS KB ON (NT.mabn = KB.mabn and NT.maba = KB.maba and (NT.ngayvv::date) = (KB.ngaykcb::date)) "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_psdangky + "  AS PS ON (KB.mabn = PS.mabn and KB.makb = PS.makb and KB.maba = PS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_bayhct + "  AS NGT ON (KB.mabn = NGT.mabn and KB.maba = NGT.maba)  "
                        + " LEFT JOIN " + ClsTableName.tbl_c_hbtsbenh + "  AS TS ON (KB.mabn = TS.mabn and KB.maba = TS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmbenhnhan + "  AS BN ON NT.mabn = BN.mabn "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmnhanvien + "  AS NV ON NT.manvvv = NV.manv"
                        + " LEFT JOIN  " + ClsTableName.tbl_dmnhanvien + "  AS NVDT ON NT.manv = NVDT.manv"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt"
                        + " LEFT JOIN " + ClsTableName.tbl_dmquocgia + " AS TG ON BN.maqg = TG.maqg"
                        + " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGH ON BN.manghe = NGH.manghe"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                }
                // The relative fields (loaiqh, hotenqh, diachiqh, dienthoaiqh) are read explicitly
                // from PS here, so they are null without a same-day exam. There is no NGT or TS
                // join; the detail is ARV.*, which brings every column of that table into the row.
                if (pMahsba == "99") // ARV
                {
                    sql += " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.cdoantd, NT.noigt,";
                    sql += "          (CASE when tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  ";
                    sql += "          (CASE when tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  ";
                    sql += "          (BN.holot || ' ' ||  BN.ten ) as hoten, tuoi, (case when dvttuoi = 1 then 'Tuổi' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,";
                    sql += "          (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, ";
                    sql += "          PS.loaiqh, PS.hotenqh, PS.diachiqh, PS.dienthoaiqh, ";
                    sql += "          PS.ngaydk, PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt,";
                    sql += "          NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs , NT.lydovv, maicdvv, kqcdoanvv, maicdpvv, kqcdoanpvv,  NT.mahsba,";
                    sql += "          NT.ngayvv, NT.madvvv, COALESCE(NT.namsinh, 0) as namsinh, ";
                    sql += "          NT.mach, NT.huyetap, NT.nhietdo, NT.nhiptho, NT.cannang, NT.chieucao, ";
                    sql += "          BN.ngaysinh, DT.tendt, TG.tentg, BN.noict, NGH.tennghe, PS.madt as madtuong, DTG.tendt as tendtuong, BN.diachi, ";
                    sql += "          ARV. * ";

                    // ARV is matched on NT.mabenhan rather than through KB. Its rows therefore
                    // still appear when there is no exam on the admission date, but PS-based
                    // insurance columns are then null.
                    sql += " FROM  " + ClsTableName.tbl_c_bnnoitru + "  AS NT  "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_khambenh + "  AS KB ON (NT.mabn = KB.mabn and NT.maba = KB.maba and (NT.ngayvv::date) = (KB.ngaykcb::date)) "
                        + " LEFT JOIN  " + ClsTableName.tbl_c_psdangky + "  AS PS ON (KB.mabn = PS.mabn and KB.makb = PS.makb and KB.maba = PS.maba)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_lorrinor_dieutriarv + "  AS ARV ON (NT.mabn = ARV.mabn and NT.mabenhan = ARV.mabenhan)  "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmbenhnhan + "  AS BN ON NT.mabn = BN.mabn "
                        + " LEFT JOIN  " + ClsTableName.tbl_dmnhanvien + "  AS NV ON NT.manvvv = NV.manv"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt"
                        + " LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg"
                        + " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGH ON BN.manghe = NGH.manghe"
                        + " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                }
                // One WHERE serves every shape because each names the admission table NT. Only the
                // patient and visit codes filter; the form code has already shaped the SELECT.
                sql += " WHERE NT.mabn = :mabn AND NT.makb = :makb  ";
                // cmd, da and dt are not locals. They are class members, so each call overwrites
                // the objects the previous call left there.
                cmd = new NpgsqlCommand(sql, bsConn);
                // The :mabn and :makb placeholders are bound by name. Npgsql sends the values
                // separately from the SQL text, so the codes are never spliced into the query
                // string.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                da = new NpgsqlDataAdapter(cmd);
                // A DataAdapter opens a closed connection for the fill and restores its previous
                // state afterwards, so bsConn does not have to be open beforehand.
                da.Fill(dt);
                // DISTINCT can still leave several rows, for example when a detail table holds
                // more than one row per record. With no ORDER BY, the row returned is whichever
                // the database yields first; an empty result returns null instead of throwing.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex)
            {
                // Only database exceptions pass through this handler, and they are rethrown, so
                // callers still see every failure; other exception types propagate without being
                // caught here.
                throw ex;
            }
        }
    }
}
