-- The ERP's tables that the integrators' e-Arşiv jobs write GİB's invoice number to (EArsivRepository.UpdateGIBFatirsNo):
-- the invoices and the accounting vouchers' lines with their vouchers. The e-invoice tables are in DORLEVELTEST.sql.
CREATE TABLE TBLFATUIRS (FATIRS_NO VARCHAR(15) NOT NULL, FTIRSIP CHAR(1) NOT NULL, CARI_KODU VARCHAR(35) NULL, TARIH DATETIME NULL, GIB_FATIRS_NO VARCHAR(16) NULL)
GO
-- TBLMUHFIS, the vouchers' lines, is in 002_MelvoVio/sql/DORLEVELTEST.sql (loaded first), which reads them too.
CREATE TABLE TBLMUHFISEK (MUHAY_KODU SMALLINT NOT NULL, MUHYIL_KODU SMALLINT NULL, MUHFISNO VARCHAR(15) NOT NULL, MUHSIRA INT NOT NULL, BELGE_NO VARCHAR(16) NULL)
GO
