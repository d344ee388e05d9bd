namespace drarara.lib
{
    /// <summary>
    /// welvozaDbParameter.make 的参数类型, 对应SQL Server和Access的类型
    /// </summary>
    public enum welvoza_dbtype
    {
        NVarChar,
        VarChar,
        bool_t,
        datetime_t,
        int_t,
        ntext,
        float_t
    }
}
